/*
 * Runs the table's networked side on each client. Start prepares the panels and seats the local
 * player. If the room holds only this player, Start switches to the computer opponent and marks
 * the room AIMode 1; the master client then starts the first round. Local moves are raised as
 * Photon events to all clients, the sender included: 1 starts a turn, 2 is a blind or chaal, and 3
 * is a show or side show. OnEvent applies these to currentUsers, so every client makes the same
 * change. Against the computer no event is raised, and the move is applied directly. Join, leave
 * and room-property callbacks update the seats and can start rounds.
 */
using System;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Starts the table for the local player (against the computer when alone in the room), follows
/// players joining and leaving and the room's properties, and receives the room events that the
/// table's clients raise.
/// </summary>
public class PlayerCore : Photon.PunBehaviour
{
    /// <summary>
    /// Set in Awake, so TurnManager and Program reach the PlayerCore that woke last.
    /// </summary>
    public static PlayerCore instance;
    /// <summary>Index in currentUsers of the player whose turn it is; -1 for none.</summary>
    public static int playerTurn = -1;
    public TurnManager turnManager;

    void Awake()
    {
        instance = this;
        // Reset on wake, so a turn index left from an earlier table does not carry over into this
        // one.
        playerTurn = -1;
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled PlayerCore gets no events and
        // re-enabling it does not subscribe twice.
        PhotonNetwork.OnEventCall += OnEvent;
    }

    void OnDisable()
    {
        PhotonNetwork.OnEventCall -= OnEvent;
    }

    void Start()
    {
        CardManager manager = CardManager.instance;
        manager.DeactivePanels();
        manager.SeatsArrange(PhotonNetwork.player);
        manager.CreatePlayer();
        // Alone in the room, the computer plays. The seat array is cloned, so the AI's copy no
        // longer changes when UserProfile's seats do.
        if (PhotonNetwork.playerList.Length == 1)
        {
            manager.aI_Player.aiPlayerMode = true;
            manager.aI_Player.noPlayersInRoom = true;
            manager.aI_Player.currentSeats = (string[])UserProfile.Instance.currentSeats.Clone();
            manager.AddAIPlayer();
            // Other clients see AIMode 1. Setting it back to 0 later leads
            // OnPhotonCustomRoomPropertiesChanged to start an online round.
            PhotonNetwork.room.SetCustomProperties(new Hashtable { { "AIMode", 1 } });
        }
        // Only the master client starts the round; other clients follow it through events such as
        // 6.
        if (PhotonNetwork.isMasterClient)
        {
            manager.table_Panel.StartCoroutine("BeginNextRound");
        }
    }

    /// <summary>The local player's blind or chaal, after Table_Panel.BlindClick has posted it.</summary>
    public void MakeTurn()
    {
        CardManager manager = CardManager.instance;
        // The bar closes first on both paths, so no open turn is shown while the move is applied.
        manager.table_Panel.userTurnAnimation.Play("TurnClose");
        if (!manager.aI_Player.aiPlayerMode)
        {
            // Event 2 carries the mover's index and 1 if plus was pressed. Each receiver, the
            // sender included, collects the stake and moves the turn in OnEvent.
            PhotonNetwork.RaiseEvent(2, new object[] { manager.currentUser, manager.table_Panel.isPlusClicked ? 1 : 0 }, true, new RaiseEventOptions { Receivers = ReceiverGroup.All });
            return;
        }
        // Against the computer, the same steps run here without an event: collect the stake, then
        // hand the turn to the next player who has neither packed nor stood up.
        User_Panel user = manager.currentUsers[manager.currentUser];
        user.CollectBootMoney(user.bootAmount);
        turnManager.BeginTurn(turnManager.NextTurn(manager.currentUser));
    }

    /// <summary>A seen player's show or side show, by CardManager.action_Type.</summary>
    public void ShowGame()
    {
        CardManager manager = CardManager.instance;
        if (!manager.aI_Player.aiPlayerMode)
        {
            // Side show is sent as 1 and show as 0; OnEvent case 3 branches on this value.
            int side = manager.action_Type == Constants.Action_Type.sideshow ? 1 : 0;
            PhotonNetwork.RaiseEvent(3, new object[] { manager.currentUser, side }, true, new RaiseEventOptions { Receivers = ReceiverGroup.All });
            return;
        }
        manager.currentUsers[manager.currentUser].ChaalAfterThrowCard_ShowGame();
        manager.ShowTable();
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Seats are arranged even in computer mode, but in that mode the new player is not added
        // to the round.
        CardManager.instance.SeatsArrange(newPlayer);
        if (CardManager.instance.aI_Player.aiPlayerMode)
        {
            return;
        }
        CardManager.instance.AddNewPlayer(newPlayer);
        // A round starts only on the master and only while the table is in Init mode. A player who
        // joins mid-round is added and waits.
        if (PhotonNetwork.isMasterClient && CardManager.instance.table_Panel.currentMode == Table_Panel.gameMode.Init)
        {
            CardManager.instance.table_Panel.StartCoroutine("BeginNextRound");
        }
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        CardManager manager = CardManager.instance;
        // Array.IndexOf returns -1 when the leaver held no seat, and the seat list is then left
        // unchanged.
        int seat = Array.IndexOf(UserProfile.Instance.currentSeats, otherPlayer.UserId);
        if (seat >= 0)
        {
            // The freed seat becomes an empty string, and only the master writes the seat list
            // back to the room.
            UserProfile.Instance.currentSeats[seat] = string.Empty;
            if (PhotonNetwork.isMasterClient)
            {
                manager.SetSeatProperty();
            }
        }
        // FindIndex returns -1 for a player who is not in roomUsers, so RemovePlayer runs only for
        // a real index.
        int index = manager.roomUsers.FindIndex(user => user.userId == otherPlayer.UserId);
        if (index >= 0)
        {
            manager.RemovePlayer(index);
        }
    }

    /// <summary>
    /// CrownWin: the crown shows on that player's seat alone. AIMode 0: the computer player has
    /// left, so the master seats the players who wait for a seat and starts an online round.
    /// </summary>
    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        CardManager manager = CardManager.instance;
        if (propertiesThatChanged.ContainsKey("CrownWin"))
        {
            foreach (User_Panel user in manager.roomUsers)
            {
                // Every user's crown is set, so the previous winner's crown switches off; an id
                // that matches no user clears every crown.
                user.crownWinner.enabled = user.userId == (string)propertiesThatChanged["CrownWin"];
            }
        }
        // Equals(0) compares against a boxed int, so only an Int32 zero passes, not 0L or "0".
        if (propertiesThatChanged.ContainsKey("AIMode") && propertiesThatChanged["AIMode"].Equals(0) && PhotonNetwork.isMasterClient)
        {
            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                // Players already in roomUsers are skipped, so nobody is added twice.
                if (!manager.roomUsers.Any(user => user.userId == player.UserId))
                {
                    manager.AddNewPlayer(player);
                }
            }
            manager.table_Panel.StartCoroutine("BeginNextRound");
        }
    }

    void OnEvent(byte eventCode, object content, int senderId)
    {
        CardManager manager = CardManager.instance;
        Table_Panel table = manager.table_Panel;
        object[] data = (object[])content;
        // remote marks events raised by another client; cases 2 and 5 run some steps only for
        // those.
        bool remote = senderId != PhotonNetwork.player.ID;
        // A client that joined while a round ran knows nothing of it: it waits for its first round (event 6).
        if (manager.currentUsers.Count == 0 && eventCode is 1 or 2 or 3 or 5 or 8)
        {
            return;
        }
        switch (eventCode)
        {
            case 0:
                for (int i = 0; i < manager.currentUsers.Count; i++)
                {
                    // Event 0 carries one card array per player in currentUsers order, and points
                    // are cleared before CheckPointsPhoton runs.
                    manager.currentUsers[i].userCardNo = ((int[])data[i]).ToList();
                    manager.currentUsers[i].userPoints.Clear();
                }
                manager.CheckPointsPhoton();
                break;
            case 1:
                turnManager.BeginTurn((int)data[0]);
                break;
            case 2:
                User_Panel player = manager.currentUsers[(int)data[0]];
                // A remote plus runs PlusBootAmount and SetBootAmount before CollectBootMoney, so
                // the stake is collected after that change; the sender's own plus is not applied
                // again here.
                if (remote && data[1].Equals(1))
                {
                    manager.PlusBootAmount();
                    manager.SetBootAmount();
                }
                player.CollectBootMoney(player.bootAmount);
                // NextTurn skips packed and stood-up players and wraps around. With four players,
                // it tries index 0 after index 3.
                turnManager.BeginTurn(turnManager.NextTurn((int)data[0]));
                break;
            case 3:
                User_Panel shower = manager.currentUsers[(int)data[0]];
                // 0 is a show, which every client resolves with ShowTable. 1 is a side show: the
                // stake is paid, and only the client whose currentUser sent it runs
                // KickOutPlayerSideShow.
                if (data[1].Equals(0))
                {
                    shower.ChaalAfterThrowCard_ShowGame();
                    manager.ShowTable();
                }
                else
                {
                    shower.CollectBootMoney(shower.bootAmount);
                    if (data[0].Equals(manager.currentUser))
                    {
                        manager.KickOutPlayerSideShow();
                    }
                }
                break;
            case 5:
                User_Panel thrower = manager.currentUsers[(int)data[0]];
                // The thrower's own client skips the removal. data[1] is the card's index, and
                // data[2] equal to 1 means the player also shows.
                if (remote)
                {
                    thrower.userCardNo.RemoveAt((int)data[1]);
                    thrower.userPoints.RemoveAt((int)data[1]);
                    thrower.status = User_Panel.statusClicked.ShowGame;
                    thrower.SeeCardsPhoton();
                    if (data[2].Equals(1))
                    {
                        thrower.ChaalAfterThrowCard_ShowGame();
                    }
                }
                if (data[2].Equals(1))
                {
                    manager.ShowTable();
                }
                break;
            case 6:
                // Takes the master's timer and mode; BeginGame starts only while newRound is
                // false.
                table.timer = (float)data[0];
                table.currentMode = (Table_Panel.gameMode)data[1];
                if (!table.newRound)
                {
                    table.StartCoroutine("BeginGame");
                }
                break;
            case 7:
                foreach (User_Panel user in manager.roomUsers.Where(user => user.userId == (string)data[0]))
                {
                    user.status = (User_Panel.statusClicked)data[1];
                }
                // Each status update rechecks readiness, so the cards are split on the update
                // after which CheckPlayerIsReady is true while the table is in Start mode.
                if (table.currentMode == Table_Panel.gameMode.Start && manager.currentUsers.Count > 0 && manager.CheckPlayerIsReady())
                {
                    table.SplitCards();
                }
                break;
            case 8:
                User_Panel packed = manager.currentUsers[(int)data[0]];
                // A player already Packed is not packed again, so a repeated event only moves the
                // turn.
                if (packed.status != User_Panel.statusClicked.Packed)
                {
                    packed.PackPhotonPlayer();
                }
                // The turn moves on only while more than one active user remains; with one left,
                // no turn begins.
                if (manager.CheckActiveUsers() > 1)
                {
                    turnManager.BeginTurn(turnManager.NextTurn((int)data[1]));
                }
                break;
            case 11:
                manager.turnNo = (int)data[0];
                // turnNo indexes the seat list the round uses: the computer's copy in AI mode,
                // otherwise the profile's seats.
                string dealer = (manager.aI_Player.aiPlayerMode ? manager.aI_Player.currentSeats : UserProfile.Instance.currentSeats)[manager.turnNo];
                foreach (User_Panel user in manager.roomUsers)
                {
                    user.dObj.SetActive(user.userId == dealer);
                }
                // ?. skips the animation when the dealer's id matches no user.
                manager.roomUsers.Find(user => user.userId == dealer)?.dObj.GetComponent<Animation>().Play();
                break;
            case 12:
                manager.round_Id = (string)data[0];
                break;
        }
    }
}
