/*
 * Runs one table of a multiplayer card game on Photon. It seats players onto on-screen panels,
 * shuffles and deals cards, rotates the starting seat, settles showdowns and side shows, and posts
 * boot, win and draw amounts to a web service. Seating comes from the room property
 * "SeatingArrangement", split into UserProfile.Instance.currentSeats; roomUsers holds the seated
 * panels, currentUsers the panels playing the current round, and many methods name a player by an
 * index into currentUsers. A round starts through StartGame, StartAIGame or SplitCardsPhoton and
 * ends through ShowTable, CheckHigherCard, WinningPlayer or RemovePlayer, while the reset event
 * clears the per-round lists and rebuilds the deck. Network actions go out as Photon events and as
 * coroutines that read the shared fields action_Type, amount and round_Id.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CardManager : MonoBehaviour
{
    /// <summary>
    /// Signature of the static reset event that OnReset raises; each enabled CardManager subscribes
    /// its ResetAll to it.
    /// </summary>
    public delegate void Reset();
    /// <summary>
    /// Static, so one OnReset call reaches every subscribed instance; invoking it while nothing is
    /// subscribed throws a NullReferenceException.
    /// </summary>
    public static event Reset reset;

    [Header("Panels")]
    public User_Panel[] user_Panels;
    public Table_Panel table_Panel;
    public ThrowCard_Panel throwCard_Panel;
    public Setting_Panel setting_Panel;
    public BackTable_Panel backTable_Panel;
    public UserDetails_Panel userDetails_Panel;
    public NowWatching_Panel nowWatching_Panel;
    public GameInfo_Panel gameInfo_Panel;
    public SmallLoading_Panel smallLoading_Panel;
    public TableInfo_Panel tableInfo_Panel;
    public ScreenShot_Panel screenShot_Panel;
    public UtilityMessagePanel messagePanel;
    public UtilityMessagePanel waitformomentPanel;
    public UtilityMessagePanel enoughBalancePanel;
    public AI_Player aI_Player;

    /// <summary>
    /// roomUsers lists the seated players' panels in seat order, because AddNewPlayer and
    /// AddAIPlayer insert at the seat index; RemovePlayer takes an index into this list.
    /// </summary>
    [Header("RoomPlayerList")]
    public List<User_Panel> roomUsers = new List<User_Panel>();


    /// <summary>
    /// Panels playing the current round; indices into this list are the keys of sortPlayerPoints
    /// and finalPlayerPoints and the value of currentUser.
    /// </summary>
    [Header("RoomCurrentPlayerList")]
    public List<User_Panel> currentUsers = new List<User_Panel>();

    /// <summary>
    /// Index 0 of cardTextures is never dealt, since AddCardsNo numbers cards from 1; WinningPlayer
    /// puts texture 0 back on the local winner's hidden cards.
    /// </summary>
    [Header("RoomCurrentSeats")]
    [Header("Cards")]
    public Texture[] cardTextures;
    /// <summary>
    /// The shuffled deck of card numbers; StartGame removes a card each time it deals one, then
    /// clears and rebuilds the list.
    /// </summary>
    public List<int> cardNo = new List<int>();
    /// <summary>
    /// Scratch pool for AddCardsNo: filled with every card number, then emptied one random pick at
    /// a time into cardNo.
    /// </summary>
    public List<int> randomCards = new List<int>();
    /// <summary>
    /// Copy of the "SeatingArrangement" room property as last read by SeatsArrange or
    /// SetSeatProperty.
    /// </summary>
    public string seats;

    /// <summary>
    /// Keyed by currentUsers index with a hand's points as value; ShowTable and
    /// KickOutPlayerSideShow refill it with only the players tied for the best hand.
    /// </summary>
    private Dictionary<int, int> sortPlayerPoints = new Dictionary<int, int>();
    /// <summary>
    /// Same keys as sortPlayerPoints, added in descending order of points so the first entry is the
    /// best hand; Dictionary.Add throws on a repeated key, so it must be empty before ShowTable or
    /// KickOutPlayerSideShow fills it.
    /// </summary>
    public Dictionary<int, int> finalPlayerPoints = new Dictionary<int, int>();

    [Header("PlayersConnected")]
    public List<string> playersConnected = new List<string>();

    /// <summary>
    /// Set in Awake; the last CardManager to wake is the one other code reaches through this field.
    /// </summary>
    public static CardManager instance;

    /// <summary>
    /// currentUser is the local player's index in currentUsers, or in roomUsers when RemovePlayer
    /// finds currentUsers empty; -1 means it has not been found yet, and a search that finds
    /// nothing leaves the old value.
    /// </summary>
    [Header("PlayerVariables")]
    public int currentUser = -1;
    /// <summary>
    /// Scratch seat index written by AddNewPlayer and AddAIPlayer; it keeps its previous value when
    /// no seat matches.
    /// </summary>
    public int chairNo;
    /// <summary>
    /// Seat index whose occupant starts the round, advanced by D_Animation; -1 until the master
    /// client first sets it to 0.
    /// </summary>
    public int turnNo = -1;

    [Header("GuestProfileTextures")]
    public Texture[] guestTexture;

    /// <summary>
    /// Read from the room's "TableBoot" property in Awake.
    /// </summary>
    [Header("TableBootAmount")]
    public int bootAmount;

    /// <summary>
    /// action_Type, round_Id and amount are shared by every request coroutine; each is read when a
    /// form is built, so callers set them just before starting a request.
    /// </summary>
    [Header("TableActionAPI")]
    public Constants.Action_Type action_Type;
    public string round_Id;
    public int amount;

    /// <summary>
    /// Raises the static reset event, which runs ResetAll on every subscribed instance.
    /// </summary>
    public void OnReset()
    {
        reset();
    }

    void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed
        // manager from being reset through the static event.
        reset += ResetAll;
    }

    void OnDisable()
    {
        reset -= ResetAll;
    }

    void Awake()
    {
        // Publishes the singleton before anything else runs, since the rest of Awake and other
        // components reach this manager through instance.
        instance = this;
        AddCardsNo();
        // The room property is unboxed straight to int, so it must hold an int; a missing key
        // throws here.
        bootAmount = (int)PhotonNetwork.room.CustomProperties["TableBoot"];
        // The pot limit is 85 times the boot, for example a boot of 10 gives a potLimit of 850.
        table_Panel.potLimit = bootAmount * 85;
        SoundManager.instance.bgSound.volume = 0.25f;
    }

    /// <summary>
    /// Doubles the boot seven times, so the result is boot × 128; for example, 10 becomes 1280.
    /// </summary>
    float CalculateMaxBetValue(float boot_Amount)
    {
        var final_Amount_Bet = boot_Amount;
        for (int i = 0; i < 7; i++)
        {
            final_Amount_Bet += final_Amount_Bet;
        }

        return final_Amount_Bet;
    }

    void OnDestroy()
    {
        // Both flags stay in PlayerPrefs after this object is gone, so they outlive the scene.
        PlayerPrefs.SetInt("LeaveRoom", 1);
        PlayerPrefs.SetInt("ConnectAgain", 1);
    }

    /// <summary>
    /// Hides every on-screen panel, including empty seats.
    /// </summary>
    public void DeactivePanels()
    {
        foreach (User_Panel panels in user_Panels)
        {
            panels.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears all per-round lists and the two point dictionaries, then builds a fresh shuffled
    /// deck; currentUser and turnNo are left unchanged.
    /// </summary>
    void ResetAll()
    {
        currentUsers.Clear();
        cardNo.Clear();
        randomCards.Clear();
        sortPlayerPoints.Clear();
        finalPlayerPoints.Clear();
        // randomCards is cleared first so AddCardsNo starts from an empty pool.
        AddCardsNo();
    }

    /// <summary>
    /// Resets each room panel that belongs to a connected player whose "StandUp" property is not 1,
    /// matched by user ID; players who stood up keep their panel state.
    /// </summary>
    public void ResetPlayers()
    {
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            for (int j = 0; j < roomUsers.Count; j++)
            {
                if (PhotonNetwork.playerList[i].UserId == roomUsers[j].userId && !PhotonNetwork.playerList[i].CustomProperties["StandUp"].Equals(1))
                {
                    roomUsers[j].ResetVariables();
                }
            }
        }
    }

    /// <summary>
    /// Builds a shuffled deck in cardNo: the pool randomCards gets the numbers 1 to
    /// cardTextures.Length - 1, then each pass moves one randomly chosen number from the pool to
    /// cardNo. For example, with 53 textures cardNo ends up holding 1 to 52 in random order and
    /// randomCards ends empty. It appends to cardNo, so callers clear cardNo first.
    /// </summary>
    void AddCardsNo()
    {
        for (int i = 1; i <= cardTextures.Length - 1; i++)
        {
            randomCards.Add(i);
        }

        for (int i = 1; i <= cardTextures.Length - 1; i++)
        {
            // Random.Range with int bounds excludes the upper bound, so the index is always inside
            // the pool.
            int random_Num = UnityEngine.Random.Range(0, randomCards.Count);
            // With one number left, the only valid index is 0, so the last card is taken directly.
            if (randomCards.Count.Equals(1))
            {
                cardNo.Add(randomCards[0]);
                randomCards.RemoveAt(0);
            }
            else
            {
                cardNo.Add(randomCards[random_Num]);
                randomCards.RemoveAt(random_Num);
            }
        }
    }

    /// <summary>
    /// Runs a round from this client's own deal: it marks the local player, packs seated players
    /// left out of the round, collects the boot, deals four cards per player from cardNo, animates
    /// three cards each, rebuilds the deck, sends every hand to the other clients and starts the
    /// first turn. The waits give each coin and card animation time to play before the next step.
    /// </summary>
    public IEnumerator StartGame()
    {
        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (PhotonNetwork.player.UserId.Equals(currentUsers[i].userId))
            {
                currentUser = i;
            }
        }

        // Seated players not in currentUsers are packed, unless they already stood up, so they
        // take no part in the round.
        for (int i = 0; i < roomUsers.Count; i++)
        {
            if (currentUsers.Contains(roomUsers[i]))
                continue;

            if (roomUsers[i].status != User_Panel.statusClicked.StandUp)
                roomUsers[i].PackPlayer();
        }

        table_Panel.currentMode = Table_Panel.gameMode.Running;

        table_Panel.winText.text = "Collecting Boot Amount !";

        for (int i = 0; i < currentUsers.Count; i++)
        {
            currentUsers[i].CollectBootMoney(table_Panel.bootAmount);
            SoundManager.instance.coinSound.Play();
            yield return new WaitForSeconds(0.5f);
        }

        // A single boot action goes to the server after collection, with amount set to the table
        // boot so SendTableAction reads it.
        action_Type = Constants.Action_Type.boot;
        amount = table_Panel.bootAmount;
        SendTableApi();

        yield return new WaitForSeconds(0.5f);
        table_Panel.winText.text = "Distributing Cards !";

        // Deals four random cards to each player in currentUsers order; checkNumber_Points turns
        // each card number into a rank in userPoints at the same time, so userPoints and
        // userCardNo stay in step.
        for (int i = 0; i < currentUsers.Count; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var no = UnityEngine.Random.Range(0, cardNo.Count);
                currentUsers[i].userCardNo.Add(cardNo[no]);
                checkNumber_Points(cardNo[no], i);
                cardNo.RemoveAt(no);
            }
        }

        // Only three cards per player are animated onto the table, one round of players at a time
        // with 0.15 seconds between throws.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < currentUsers.Count; j++)
            {
                table_Panel.throwCardAnimation.Play(currentUsers[j].animationClipNameforThrowCard);

                yield return new WaitForSeconds(0.15f);
                currentUsers[j].threeCards[i].enabled = true;
            }


        }

        // The deck is rebuilt right after dealing so it is full for the next round.
        cardNo.Clear();
        AddCardsNo();

        // The local "seen cards" control appears only for a player who neither stood up nor timed
        // out.
        if (!PhotonNetwork.player.CustomProperties["StandUp"].Equals(1) && !PhotonNetwork.player.CustomProperties["TimeOut"].Equals(1))
        {
            for (int i = 0; i < currentUsers.Count; i++)
            {
                if (PhotonNetwork.player.UserId.Equals(currentUsers[i].userId))
                {
                    currentUser = i;
                }
            }

            if (currentUser != -1)
            {
                currentUsers[currentUser].seenCardsObj.SetActive(true);
            }
        }

        // Event code 0 carries one int array of card numbers per player, in currentUsers order, so
        // receivers can match each array to the same position.
        byte evCode = 0;

        object[] content = new object[currentUsers.Count];
        for (int i = 0; i < currentUsers.Count; i++)
        {
            content[i] = currentUsers[i].userCardNo.ToArray();
        }


        bool reliable = true;
        // Receivers = Others, because this client already holds the hands it dealt.
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);

        yield return new WaitForSeconds(1.5f);

        table_Panel.tableMsgObj.SetActive(false);

        // If the seat at turnNo has no active player, D_Animation moves turnNo to an occupied seat
        // first; turnNo must already be a valid seat index here.
        if (!CheckExistPlayers())
        {
            D_Animation();
        }

        // The player seated at currentSeats[turnNo] gets the first turn, passed as an index into
        // currentUsers.
        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (UserProfile.Instance.currentSeats[turnNo].Equals(currentUsers[i].userId))
            {
                PlayerCore.instance.turnManager.StartTurnGame(i);
            }
        }

        StopCoroutine("StartGame");
    }

    /// <summary>
    /// Same round flow as StartGame for a game against the AI player: aI_Player.DistributeCards
    /// deals instead of cardNo, no hands are sent to other clients, seat lookups use
    /// aI_Player.currentSeats, and RemoveFourthCard is called once the first turn has started.
    /// </summary>
    public IEnumerator StartAIGame()
    {
        table_Panel.currentMode = Table_Panel.gameMode.Running;

        table_Panel.winText.text = "Collecting Boot Amount !";

        for (int i = 0; i < currentUsers.Count; i++)
        {
            currentUsers[i].CollectBootMoney(table_Panel.bootAmount);
            SoundManager.instance.coinSound.Play();
            yield return new WaitForSeconds(0.5f);
        }

        action_Type = Constants.Action_Type.boot;
        amount = table_Panel.bootAmount;
        SendTableApi();

        yield return new WaitForSeconds(0.5f);
        table_Panel.winText.text = "Distributing Cards !";

        aI_Player.DistributeCards();


        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < currentUsers.Count; j++)
            {
                table_Panel.throwCardAnimation.Play(currentUsers[j].animationClipNameforThrowCard);

                yield return new WaitForSeconds(0.15f);
                currentUsers[j].threeCards[i].enabled = true;
            }


        }

        cardNo.Clear();
        AddCardsNo();

        if (!PhotonNetwork.player.CustomProperties["StandUp"].Equals(1) && !PhotonNetwork.player.CustomProperties["TimeOut"].Equals(1))
        {
            // Unlike StartGame, currentUser is not searched for here, so it must already point at
            // the local player in currentUsers.
            if (currentUsers[currentUser].seenCardsObj)
            {
                currentUsers[currentUser].seenCardsObj.SetActive(true);
            }
        }

        yield return new WaitForSeconds(1.5f);

        table_Panel.tableMsgObj.SetActive(false);

        if (!CheckExistPlayers())
        {
            D_Animation();
        }

        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (aI_Player.currentSeats[turnNo].Equals(currentUsers[i].userId))
            {
                PlayerCore.instance.turnManager.StartTurnGame(i);
            }
        }

        aI_Player.RemoveFourthCard();
        StopCoroutine("StartAIGame");
    }

    /// <summary>
    /// Runs the table side of a round when hands are not dealt on this client: it packs players not
    /// in the round, collects the boot, animates three cards each and shows the local "seen cards"
    /// control. No cards are drawn and no turn is started, so userCardNo and the turn come from
    /// other code.
    /// </summary>
    public IEnumerator SplitCardsPhoton()
    {
        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (PhotonNetwork.player.UserId.Equals(currentUsers[i].userId))
            {
                currentUser = i;
            }
        }

        for (int i = 0; i < roomUsers.Count; i++)
        {
            if (currentUsers.Contains(roomUsers[i]))
                continue;

            roomUsers[i].PackPlayer();
        }

        table_Panel.currentMode = Table_Panel.gameMode.Running;

        table_Panel.winText.text = "Collecting Boot Amount !";

        for (int i = 0; i < currentUsers.Count; i++)
        {
            currentUsers[i].CollectBootMoney(table_Panel.bootAmount);
            SoundManager.instance.coinSound.Play();
            yield return new WaitForSeconds(0.5f);
        }

        action_Type = Constants.Action_Type.boot;
        amount = table_Panel.bootAmount;
        SendTableApi();

        yield return new WaitForSeconds(0.5f);

        table_Panel.winText.text = "Distributing Cards !";

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < currentUsers.Count; j++)
            {
                table_Panel.throwCardAnimation.Play(currentUsers[j].animationClipNameforThrowCard);

                yield return new WaitForSeconds(0.15f);
                currentUsers[j].threeCards[i].enabled = true;
            }
        }

        if (!PhotonNetwork.player.CustomProperties["StandUp"].Equals(1) && !PhotonNetwork.player.CustomProperties["TimeOut"].Equals(1))
        {
            if (currentUsers[currentUser].seenCardsObj)
            {
                currentUsers[currentUser].seenCardsObj.SetActive(true);
            }
        }

        yield return new WaitForSeconds(1.5f);

        table_Panel.tableMsgObj.SetActive(false);

        StopCoroutine("SplitCardsPhoton");
    }

    /// <summary>
    /// Turns a card number into a rank added to the player's userPoints at currentUsers index temp.
    /// Numbers 1–52 fall into four runs of 13 and lose 13, 26 or 39 to give ranks 1–13; for
    /// example, 30 is in the 27–39 run and becomes 30 - 26 = 4. Numbers 53–55 all become 15, and
    /// any other number adds nothing.
    /// </summary>
    public void checkNumber_Points(int cardNumber, int temp)
    {
        if (cardNumber >= 1 && cardNumber <= 13)
        {
            currentUsers[temp].userPoints.Add(cardNumber);
        }

        else if (cardNumber >= 14 && cardNumber <= 26)
        {
            cardNumber -= 13;
            currentUsers[temp].userPoints.Add(cardNumber);
        }

        else if (cardNumber >= 27 && cardNumber <= 39)
        {
            cardNumber -= 26;
            currentUsers[temp].userPoints.Add(cardNumber);
        }

        else if (cardNumber >= 40 && cardNumber <= 52)
        {
            cardNumber -= 39;
            currentUsers[temp].userPoints.Add(cardNumber);
        }
        else if (cardNumber >= 53 && cardNumber <= 55)
        {
            cardNumber = 15;
            currentUsers[temp].userPoints.Add(cardNumber);
        }
    }

    /// <summary>
    /// Settles a full showdown: stops opponent animations, ends the turn, scores every player still
    /// in, and picks one winner outright or hands a tie to CheckHigherCard. For example, points {0:
    /// 5, 2: 5, 3: 2} leave sortPlayerPoints as {0: 5, 2: 5}, so CheckHigherCard decides between
    /// players 0 and 2.
    /// </summary>
    public void ShowTable()
    {
        for (int i = 0; i < currentUsers.Count; i++)
        {
            currentUsers[i].OpponentStopAnimation();
        }

        PlayerCore.instance.turnManager.EndTurn();

        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (currentUsers[i].status != User_Panel.statusClicked.Packed && currentUsers[i].status != User_Panel.statusClicked.StandUp)
            {
                // Only players who neither packed nor stood up are scored; the key is their index
                // in currentUsers.
                sortPlayerPoints.Add(i, currentUsers[i].CalculatePoints());
            }
        }

        // LINQ OrderByDescending is stable, so players with equal points keep their currentUsers
        // order.
        var sortedDict = from entry in sortPlayerPoints orderby entry.Value descending select entry;

        foreach (KeyValuePair<int, int> entry in sortedDict)
        {
            finalPlayerPoints.Add(entry.Key, entry.Value);
        }

        // sortPlayerPoints is reused to hold only the players whose points equal the top score;
        // finalPlayerPoints keeps the full ranking.
        sortPlayerPoints.Clear();
        sortPlayerPoints.Add(finalPlayerPoints.Keys.ElementAt(0), finalPlayerPoints.Values.ElementAt(0));

        for (int i = 1; i < finalPlayerPoints.Count; i++)
        {
            if (finalPlayerPoints.Values.ElementAt(0).Equals(finalPlayerPoints.Values.ElementAt(i)))
            {
                sortPlayerPoints.Add(finalPlayerPoints.Keys.ElementAt(i), finalPlayerPoints.Values.ElementAt(i));
            }
        }

        if (sortPlayerPoints.Count.Equals(1))
        {
            StartCoroutine("ShowWinner", finalPlayerPoints.Keys.ElementAt(0));
        }
        else
        {
            CheckHigherCard();
        }
    }

    /// <summary>
    /// Breaks a tie between the entries in sortPlayerPoints by comparing the players' userPoints
    /// lists position by position after HighCard has run on every active player. winner holds a
    /// position within sortPlayerPoints, not a currentUsers index, and is turned into a key through
    /// Keys.ElementAt. The comparison stops at the first differing position; equal lists leave
    /// winner at -1 and the tie in place.
    /// </summary>
    public void CheckHigherCard()
    {
        int winner = -1;

        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (currentUsers[i].status != User_Panel.statusClicked.Packed && currentUsers[i].status != User_Panel.statusClicked.StandUp)
            {
                currentUsers[i].HighCard();
            }
        }

        for (int i = 0; i < sortPlayerPoints.Count - 1; i++)
        {
            for (int j = i + 1; j < sortPlayerPoints.Count; j++)
            {
                // The loop runs over the first player's userPoints count and reads the second
                // player's list at the same positions, so both lists must be at least that long.
                for (int k = 0; k < currentUsers[sortPlayerPoints.Keys.ElementAt(i)].userPoints.Count; k++)
                {
                    if (currentUsers[sortPlayerPoints.Keys.ElementAt(i)].userPoints[k] > currentUsers[sortPlayerPoints.Keys.ElementAt(j)].userPoints[k])
                    {
                        winner = i;
                        break;
                    }
                    else if (currentUsers[sortPlayerPoints.Keys.ElementAt(i)].userPoints[k] < currentUsers[sortPlayerPoints.Keys.ElementAt(j)].userPoints[k])
                    {
                        winner = j;
                        break;
                    }

                }

                if (winner.Equals(j))
                {
                    break;
                }
                else if (winner.Equals(i))
                {
                    continue;
                }
            }

            if (winner.Equals(i))
            {
                break;
            }
        }

        if (!winner.Equals(-1))
        {
            // hands equal to the winner's share the pot with it; the others drop out
            int winnerKey = sortPlayerPoints.Keys.ElementAt(winner);
            foreach (int key in sortPlayerPoints.Keys.ToList())
            {
                if (!currentUsers[key].userPoints.SequenceEqual(currentUsers[winnerKey].userPoints))
                {
                    sortPlayerPoints.Remove(key);
                }
            }
        }

        // One player left wins outright; with two left and one of them having clicked show, the
        // other is paid; otherwise the pot is shared as a draw.
        if (sortPlayerPoints.Count.Equals(1))
        {
            StartCoroutine("ShowWinner", sortPlayerPoints.Keys.ElementAt(0));
        }
        else
        {
            if (sortPlayerPoints.Count == 2)
            {
                if (currentUsers[sortPlayerPoints.Keys.ElementAt(0)].isShowClicked)
                {
                    StartCoroutine("ShowWinner", sortPlayerPoints.Keys.ElementAt(1));
                }
                else if (currentUsers[sortPlayerPoints.Keys.ElementAt(1)].isShowClicked)
                {
                    StartCoroutine("ShowWinner", sortPlayerPoints.Keys.ElementAt(0));
                }
                else
                {
                    table_Panel.winText.text = "Game is Draw";
                    StartCoroutine("ShowMultipleWinner");
                }
            }
            else
            {
                table_Panel.winText.text = "Game is Draw";
                StartCoroutine("ShowMultipleWinner");
            }
        }
    }

    /// <summary>
    /// Pays the whole pot, minus commission, to the player at currentUsers index winner, shows the
    /// cards, plays the win effects and asks table_Panel to start the next round. Only the master
    /// client reports the win to the server, so the payout is posted once per table.
    /// </summary>
    IEnumerator ShowWinner(int winner)
    {
        if (PhotonNetwork.isMasterClient)
        {
            amount = table_Panel.totalTableMoney;
            action_Type = Constants.Action_Type.win;
            SendWinApi(currentUsers[winner].userLoginId);
        }

        // Commission is the pot divided by the integer parsed from appCommission; for example, a
        // pot of 1000 with "10" gives 100 commission and 900 earned. A value of "0" throws
        // DivideByZeroException and a non-number throws FormatException.
        int tableCommission = table_Panel.totalTableMoney / int.Parse(UserProfile.Instance.appCommission);
        int totalEarnMoney = table_Panel.totalTableMoney - tableCommission;

        yield return new WaitForSeconds(0.5f);

        // In AI mode the two panels at currentUsers 0 and 1 reveal their cards through ShowAICards
        // instead of ShowCards.
        if (!aI_Player.aiPlayerMode)
        {
            for (int i = 0; i < currentUsers.Count; i++)
            {
                if (currentUsers[i].status != User_Panel.statusClicked.Packed && currentUsers[i].status != User_Panel.statusClicked.StandUp)
                {
                    currentUsers[i].ShowCards();
                }
            }
        }
        else
        {
            currentUsers[0].ShowAICards();
            currentUsers[1].ShowAICards();
        }

        yield return new WaitForSeconds(1f);
        table_Panel.tableMoneyObj.SetActive(false);
        table_Panel.tableMsgObj.SetActive(true);
        table_Panel.winText.text = currentUsers[winner].userName + " has win the game !";

        SoundManager.instance.winSound.Play();

        currentUsers[winner].FinalTotalMoney(totalEarnMoney);

        currentUsers[winner].winner.GetComponent<RawImage>().enabled = true;
        currentUsers[winner].winnerEffects.GetComponent<RawImage>().enabled = true;
        currentUsers[winner].winner.Play();
        currentUsers[winner].winnerEffects.Play();

        currentUsers[winner].handsWon++;

        // The "#,#" format groups thousands, so 12345 shows as "12,345"; an amount of 0 formats as
        // an empty string.
        table_Panel.tableCoinAnimation.GetComponentInChildren<Text>().text = totalEarnMoney.ToString("#,#");
        table_Panel.tableCoinAnimation.Play(currentUsers[winner].animationClipNameIfWinforTableCoin);

        table_Panel.tableCommissionCoinAnimation.GetComponentInChildren<Text>().text = tableCommission.ToString("#,#");
        table_Panel.tableCommissionCoinAnimation.Play();

        table_Panel.StartCoroutine("BeginNextRound");

        StopCoroutine("ShowWinner");
    }

    /// <summary>
    /// Shares the pot, minus commission, equally among every player left in sortPlayerPoints.
    /// Integer division drops any remainder; for example, 1000 earned among 3 players pays 333
    /// each. Winners are highlighted one at a time, a second apart.
    /// </summary>
    IEnumerator ShowMultipleWinner()
    {
        int tableCommission = table_Panel.totalTableMoney / int.Parse(UserProfile.Instance.appCommission);
        int totalEarnMoney = table_Panel.totalTableMoney - tableCommission;

        if (PhotonNetwork.isMasterClient)
        {
            // amount is set once before the loop; StartCoroutine runs SendWinAction up to its
            // first yield, so each form is built with this amount before the next call.
            amount = totalEarnMoney / sortPlayerPoints.Count;
            action_Type = Constants.Action_Type.draw;

            for (int i = 0; i < sortPlayerPoints.Count; i++)
            {
                SendWinApi(currentUsers[sortPlayerPoints.Keys.ElementAt(i)].userLoginId);
            }
        }

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (currentUsers[i].status != User_Panel.statusClicked.Packed && currentUsers[i].status != User_Panel.statusClicked.StandUp)
            {
                currentUsers[i].ShowCards();
            }
        }

        yield return new WaitForSeconds(1f);
        table_Panel.tableMsgObj.SetActive(true);

        for (int i = 0; i < sortPlayerPoints.Count; i++)
        {
            currentUsers[sortPlayerPoints.Keys.ElementAt(i)].FinalTotalMoney(totalEarnMoney / sortPlayerPoints.Count);

            currentUsers[sortPlayerPoints.Keys.ElementAt(i)].winner.GetComponent<RawImage>().enabled = true;
            currentUsers[sortPlayerPoints.Keys.ElementAt(i)].winnerEffects.GetComponent<RawImage>().enabled = true;
            currentUsers[sortPlayerPoints.Keys.ElementAt(i)].winner.Play();
            currentUsers[sortPlayerPoints.Keys.ElementAt(i)].winnerEffects.Play();
            currentUsers[sortPlayerPoints.Keys.ElementAt(i)].handsWon++;


            table_Panel.tableCoinAnimation.GetComponentInChildren<Text>().text = (totalEarnMoney / sortPlayerPoints.Count).ToString("#,#");
            table_Panel.tableCoinAnimation.Play(currentUsers[sortPlayerPoints.Keys.ElementAt(i)].animationClipNameIfWinforTableCoin);

            yield return new WaitForSeconds(1f);
        }

        table_Panel.tableMoneyObj.SetActive(false);

        table_Panel.tableCommissionCoinAnimation.GetComponentInChildren<Text>().text = tableCommission.ToString("#,#");
        table_Panel.tableCommissionCoinAnimation.Play();

        table_Panel.StartCoroutine("BeginNextRound");

        StopCoroutine("ShowMultipleWinner");
    }

    /// <summary>
    /// Adds the table boot to each player's bootAmount, doubled for players who have seen their
    /// cards; with a boot of 10, a seen player gains 20 and a blind one 10.
    /// </summary>
    public void PlusBootAmount()
    {
        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (currentUsers[i].isSeenCards)
            {
                currentUsers[i].bootAmount += table_Panel.bootAmount * 2;
            }
            else
            {
                currentUsers[i].bootAmount += table_Panel.bootAmount;
            }
        }
    }

    /// <summary>
    /// Exact inverse of PlusBootAmount: seen players lose twice the table boot, blind players lose
    /// one boot.
    /// </summary>
    public void MinusBootAmount()
    {
        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (currentUsers[i].isSeenCards)
            {
                currentUsers[i].bootAmount -= table_Panel.bootAmount * 2;
            }
            else
            {
                currentUsers[i].bootAmount -= table_Panel.bootAmount;
            }
        }
    }

    /// <summary>
    /// Doubles the table boot, for example 10 to 20, and counts the raise in currentBetPlus.
    /// </summary>
    public void SetBootAmount()
    {
        table_Panel.currentBetPlus++;
        table_Panel.bootAmount += table_Panel.bootAmount;
    }

    /// <summary>
    /// Counts seated players, not just current ones, who neither packed nor stood up; RemovePlayer
    /// ends the round when this reaches 1.
    /// </summary>
    public int CheckActiveUsers()
    {
        var count = 0;
        for (int i = 0; i < roomUsers.Count; i++)
        {
            if (roomUsers[i].status != User_Panel.statusClicked.Packed && roomUsers[i].status != User_Panel.statusClicked.StandUp)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Counts connected players whose "StandUp" property equals 0 or 2.
    /// </summary>
    public int CheckNotReadyStatus()
    {
        var count = 0;
        for (int i = 0; i < PhotonNetwork.playerList.Count(); i++)
        {
            if (PhotonNetwork.playerList[i].CustomProperties["StandUp"].Equals(0) || PhotonNetwork.playerList[i].CustomProperties["StandUp"].Equals(2))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns the first current player still in the round, or null if everyone packed or stood up;
    /// WinningPlayer uses it once a single player is left.
    /// </summary>
    public User_Panel WinPlayer()
    {
        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (currentUsers[i].status != User_Panel.statusClicked.Packed && currentUsers[i].status != User_Panel.statusClicked.StandUp)
            {
                return currentUsers[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Resolves a side show between the local player and the nearest active player before them,
    /// searching downward through currentUsers and wrapping from 0 to the end. For example, with
    /// four players and currentUser 0, players 3, 2 and 1 are tried in that order. The player with
    /// fewer points is packed and event 8 announces the loser and the requester to every client.
    /// Equal points go on to CheckHigherCardSideShow.
    /// </summary>
    public void KickOutPlayerSideShow()
    {
        // Both dictionaries must be empty on entry; they are cleared again at the end of every
        // outcome.
        sortPlayerPoints.Add(currentUser, currentUsers[currentUser].CalculatePoints());
        int activeUser = currentUser;

        for (int i = 0; i < currentUsers.Count; i++)
        {
            activeUser--;
            if (activeUser < 0)
            {
                activeUser = currentUsers.Count - 1;
            }

            if (currentUsers[activeUser].status != User_Panel.statusClicked.Packed && currentUsers[activeUser].status != User_Panel.statusClicked.StandUp)
            {
                break;
            }
        }

        sortPlayerPoints.Add(activeUser, currentUsers[activeUser].CalculatePoints());

        var sortedDict = from entry in sortPlayerPoints orderby entry.Value descending select entry;

        foreach (KeyValuePair<int, int> entry in sortedDict)
        {
            finalPlayerPoints.Add(entry.Key, entry.Value);
        }

        sortPlayerPoints.Clear();
        sortPlayerPoints.Add(finalPlayerPoints.Keys.ElementAt(0), finalPlayerPoints.Values.ElementAt(0));
        // Exactly two entries exist here, so ElementAt(0) is the stronger hand and ElementAt(1)
        // the weaker one.
        if (finalPlayerPoints.Values.ElementAt(0).Equals(finalPlayerPoints.Values.ElementAt(1)))
        {
            sortPlayerPoints.Add(finalPlayerPoints.Keys.ElementAt(1), finalPlayerPoints.Values.ElementAt(1));
            CheckHigherCardSideShow();
        }
        else
        {
            currentUsers[finalPlayerPoints.Keys.ElementAt(1)].PackPhotonPlayer();

            byte evCode = 8;
            object[] content = new object[] { finalPlayerPoints.Keys.ElementAt(1), currentUser };
            bool reliable = true;
            // Receivers = All includes this client, so the sender handles the event the same way
            // as everyone else.
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
            sortPlayerPoints.Clear();
            finalPlayerPoints.Clear();
        }
    }

    /// <summary>
    /// Breaks a side-show tie on points by comparing the two hands position by position after
    /// HighCard has run on both; the hand with the lower value at the first difference is packed
    /// and event 8 is raised. When every position matches, the first entry of finalPlayerPoints is
    /// packed; since the stable sort keeps the earlier-added entry first on equal points, that is
    /// the requesting player.
    /// </summary>
    public void CheckHigherCardSideShow()
    {
        for (int i = 0; i < finalPlayerPoints.Count; i++)
        {
            currentUsers[finalPlayerPoints.Keys.ElementAt(i)].HighCard();
        }

        for (int i = 0; i < currentUsers[sortPlayerPoints.Keys.ElementAt(0)].userPoints.Count; i++)
        {
            if (currentUsers[sortPlayerPoints.Keys.ElementAt(0)].userPoints[i] > currentUsers[sortPlayerPoints.Keys.ElementAt(1)].userPoints[i])
            {
                currentUsers[finalPlayerPoints.Keys.ElementAt(1)].PackPhotonPlayer();

                byte evCode = 8;
                object[] content = new object[] { finalPlayerPoints.Keys.ElementAt(1), currentUser };
                bool reliable = true;
                RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
                PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
                sortPlayerPoints.Clear();
                finalPlayerPoints.Clear();
                return;
            }
            else if (currentUsers[sortPlayerPoints.Keys.ElementAt(0)].userPoints[i] < currentUsers[sortPlayerPoints.Keys.ElementAt(1)].userPoints[i])
            {
                currentUsers[finalPlayerPoints.Keys.ElementAt(0)].PackPhotonPlayer();

                byte evCode = 8;
                object[] content = new object[] { finalPlayerPoints.Keys.ElementAt(0), currentUser };
                bool reliable = true;
                RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
                PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
                sortPlayerPoints.Clear();
                finalPlayerPoints.Clear();
                return;
            }
        }

        // Reached only when no position differs between the two hands.
        currentUsers[finalPlayerPoints.Keys.ElementAt(0)].PackPhotonPlayer();

        byte eventCode = 8;
        object[] contentData = new object[] { finalPlayerPoints.Keys.ElementAt(0), currentUser };
        bool reliableData = true;
        RaiseEventOptions raiseEvent = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        PhotonNetwork.RaiseEvent(eventCode, contentData, reliableData, raiseEvent);
        sortPlayerPoints.Clear();
        finalPlayerPoints.Clear();
    }

    /// <summary>
    /// Builds the table view when this client enters a room. Seats are walked in order, starting
    /// the panel index at 4 - seatNo and advancing one position per seat with wrap-around, so the
    /// local player always lands on panel 4. For example, with five seats and seatNo 2, seats 0–4
    /// map to panels 2, 3, 4, 0 and 1. Occupied seats are filled from the matching connected
    /// player, and players who timed out or stood up are shown as standing.
    /// </summary>
    public void CreatePlayer()
    {
        foreach (var player in PhotonNetwork.playerList)
        {
            playersConnected.Add(player.UserId);
        }

        // seatNo is -1 if the local player's ID is not in currentSeats.
        UserProfile.Instance.seatNo = Array.IndexOf(UserProfile.Instance.currentSeats, PhotonNetwork.player.UserId);
        var no = 4 - UserProfile.Instance.seatNo;

        for (int i = 0; i < UserProfile.Instance.currentSeats.Length; i++)
        {
            // Empty seats still advance the panel index, so panel positions stay tied to seat
            // numbers.
            if (string.IsNullOrEmpty(UserProfile.Instance.currentSeats[i]))
            {
                no++;
                if (no >= UserProfile.Instance.currentSeats.Length)
                {
                    no = 0;
                }
            }
            else
            {
                roomUsers.Add(user_Panels[no]);

                for (int j = 0; j < PhotonNetwork.playerList.Length; j++)
                {
                    if (PhotonNetwork.playerList[j].UserId.Equals(UserProfile.Instance.currentSeats[i]))
                    {
                        user_Panels[no].gameObject.name = PhotonNetwork.playerList[j].NickName;
                        user_Panels[no].userId = PhotonNetwork.playerList[j].UserId;
                        user_Panels[no].userLoginId = PhotonNetwork.playerList[j].CustomProperties["userLoginId"].ToString();
                        user_Panels[no].fbUSerID = PhotonNetwork.playerList[j].CustomProperties["fbID"].ToString();
                        user_Panels[no].profileURL = PhotonNetwork.playerList[j].CustomProperties["profileURL"].ToString();
                        user_Panels[no].JoinPlayerRoom();

                        // A timeout and a stand-up are shown the same way; both set the panel's
                        // status to StandUp.
                        if (PhotonNetwork.playerList[j].CustomProperties["TimeOut"].Equals(1))
                        {
                            user_Panels[no].status = User_Panel.statusClicked.StandUp;
                            user_Panels[no].StandUpforOtherPlayers();
                        }
                        else if (PhotonNetwork.playerList[j].CustomProperties["StandUp"].Equals(1))
                        {
                            user_Panels[no].status = User_Panel.statusClicked.StandUp;
                            user_Panels[no].StandUpforOtherPlayers();
                        }

                        break;
                    }
                }

                no++;
                if (no >= UserProfile.Instance.currentSeats.Length)
                {
                    no = 0;
                }
            }
        }

        // Lights the crown only on the player whose ID matches the room's "CrownWin" property,
        // clearing every other crown first.
        for (int i = 0; i < roomUsers.Count; i++)
        {
            if (roomUsers[i].userId.Equals(PhotonNetwork.room.CustomProperties["CrownWin"]))
            {
                for (int j = 0; j < roomUsers.Count; j++)
                {                    
                    roomUsers[j].crownWinner.enabled = false;
                }
                roomUsers[i].crownWinner.enabled = true;
            }
        }
    }

    /// <summary>
    /// Seats a player who joined after this client. The seat-to-panel offset matches CreatePlayer:
    /// a seat before the local seat maps to 4 minus the gap, a later seat to 4 plus the gap minus
    /// 5. For example, with seatNo 2, seat 0 maps to 4 - 2 = 2; with seatNo 1, seat 3 maps to 4 + 2
    /// - 5 = 1.
    /// </summary>
    public void AddNewPlayer(PhotonPlayer newPlayer)
    {
        for (int i = 0; i < UserProfile.Instance.currentSeats.Length; i++)
        {
            if (UserProfile.Instance.currentSeats[i].Equals(newPlayer.UserId))
            {
                // If the new player's ID is not in currentSeats, chairNo keeps its previous value.
                chairNo = i;
                break;
            }
        }

        int no;

        if (UserProfile.Instance.seatNo > chairNo)
        {
            no = UserProfile.Instance.seatNo - chairNo;
            no = 4 - no;
        }
        else
        {
            no = chairNo - UserProfile.Instance.seatNo;
            no = 4 + no;
            if (no > 4)
            {
                no = no - 5;
            }
        }


        user_Panels[no].gameObject.name = newPlayer.NickName;
        user_Panels[no].userId = newPlayer.UserId;
        user_Panels[no].userLoginId = newPlayer.CustomProperties["userLoginId"].ToString();
        user_Panels[no].fbUSerID = newPlayer.CustomProperties["fbID"].ToString();
        user_Panels[no].profileURL = newPlayer.CustomProperties["profileURL"].ToString();
        // Inserting at the seat index keeps roomUsers in seat order; List.Insert throws if chairNo
        // exceeds roomUsers.Count.
        roomUsers.Insert(chairNo, user_Panels[no]);
        user_Panels[no].JoinPlayerRoom();
    }

    /// <summary>
    /// Puts the AI player in the first empty slot of aI_Player.currentSeats and maps that seat to a
    /// panel with the same offset rule as AddNewPlayer. The AI's user ID doubles as its login ID,
    /// and the chosen panel is stored on aI_Player.
    /// </summary>
    public void AddAIPlayer()
    {
        for (int i = 0; i < aI_Player.currentSeats.Length; i++)
        {
            if (string.IsNullOrEmpty(aI_Player.currentSeats[i]))
            {
                chairNo = i;
                aI_Player.seatNo = i;
                aI_Player.currentSeats[i] = aI_Player.user_Id;
                break;
            }
        }

        int no;

        if (UserProfile.Instance.seatNo > chairNo)
        {
            no = UserProfile.Instance.seatNo - chairNo;
            no = 4 - no;
        }
        else
        {
            no = chairNo - UserProfile.Instance.seatNo;
            no = 4 + no;
            if (no > 4)
            {
                no = no - 5;
            }
        }

        user_Panels[no].gameObject.name = aI_Player.userName;
        user_Panels[no].userName = aI_Player.userName;
        user_Panels[no].userId = aI_Player.user_Id;
        user_Panels[no].userLoginId = aI_Player.user_Id;
        aI_Player.ai_Panel = user_Panels[no];
        roomUsers.Insert(chairNo, user_Panels[no]);
        user_Panels[no].JoinAIRoom();
    }

    /// <summary>
    /// Fills userPoints from each player's userCardNo, for hands that were not dealt through
    /// StartGame. It appends, so userPoints must be empty first or every rank is counted twice.
    /// </summary>
    public void CheckPointsPhoton()
    {
        for (int i = 0; i < currentUsers.Count; i++)
        {
            for (int j = 0; j < currentUsers[i].userCardNo.Count; j++)
            {
                checkNumber_Points(currentUsers[i].userCardNo[j], i);
            }
        }
    }

    /// <summary>
    /// Returns false as soon as a NotReady player who is still active is found, which blocks the
    /// round. NotReady players who are inactive do not block; on the master client each one is
    /// charged the boot through SendInactiveUserBootAmountAction, once per call of this method.
    /// </summary>
    public bool CheckPlayerIsReady()
    {
        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (currentUsers[i].status == User_Panel.statusClicked.NotReady)
            {
                for (int j = 0; j < PhotonNetwork.playerList.Length; j++)
                {
                    if (PhotonNetwork.playerList[j].UserId.Equals(currentUsers[i].userId))
                    {
                        if (!PhotonNetwork.playerList[j].IsInactive)
                        {
                            return false;
                        }
                        else
                        {
                            if (PhotonNetwork.playerList[j].IsInactive)
                            {
                                if (PhotonNetwork.isMasterClient)
                                {
                                    action_Type = Constants.Action_Type.boot;
                                    amount = table_Panel.bootAmount;
                                    StartCoroutine("SendInactiveUserBootAmountAction", PhotonNetwork.playerList[j].UserId);
                                }
                            }
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// True when every current player has chosen show, packed or stood up, and also true for an
    /// empty list.
    /// </summary>
    public bool CheckPlayerIsSeenCards()
    {
        for (int i = 0; i < currentUsers.Count; i++)
        {
            if (currentUsers[i].status != User_Panel.statusClicked.ShowGame && currentUsers[i].status != User_Panel.statusClicked.Packed && currentUsers[i].status != User_Panel.statusClicked.StandUp)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Takes the panel at roomUsers index indexValue out of the room and, if it was playing, out of
    /// currentUsers, then repairs the round. With one active player left a running round is paid
    /// out through WinningPlayer; otherwise the turn pointer is fixed and the round goes on, or
    /// SplitCards starts it if everyone is ready.
    /// </summary>
    public void RemovePlayer(int indexValue)
    {
        roomUsers[indexValue].LeftRoomPlayer();
        var index = -1;

        if (currentUsers.Contains(roomUsers[indexValue]))
        {
            // index keeps the removed player's position in currentUsers, or -1 if they were not
            // playing, for the turn fix-up below.
            index = Array.IndexOf(currentUsers.ToArray(), roomUsers[indexValue]);
            currentUsers.RemoveAt(index);
        }

        roomUsers.RemoveAt(indexValue);

        // Indices shift after the removal, so the local player's index is searched again.
        if (currentUsers.Count > 0)
        {
            for (int i = 0; i < currentUsers.Count; i++)
            {
                if (PhotonNetwork.player.UserId.Equals(currentUsers[i].userId))
                {
                    currentUser = i;
                }
            }
        }
        else
        {
            for (int i = 0; i < roomUsers.Count; i++)
            {
                if (PhotonNetwork.player.UserId.Equals(roomUsers[i].userId))
                {
                    currentUser = i;
                }
            }
        }

        if (CheckActiveUsers().Equals(1))
        {
            // A pending start is cancelled: newRound is cleared, the mode goes back to Init and
            // BeginGame is stopped on table_Panel.
            if (table_Panel.newRound)
            {
                table_Panel.newRound = false;
                table_Panel.currentMode = Table_Panel.gameMode.Init;
                table_Panel.StopCoroutine("BeginGame");
            }

            table_Panel.tableMsgObj.SetActive(false);

            if (table_Panel.currentMode.Equals(Table_Panel.gameMode.Running))
            {
                WinningPlayer();
            }
        }
        else
        {
            // If the removed player held the turn, the master client resets it; if they sat
            // earlier in currentUsers, the turn index drops by one to keep pointing at the same
            // player. For example, with playerTurn 2, removing index 0 moves that player to index
            // 1, so playerTurn becomes 1.
            if (table_Panel.currentMode.Equals(Table_Panel.gameMode.Running) && index.Equals(PlayerCore.playerTurn) && PhotonNetwork.isMasterClient)
            {
                PlayerCore.instance.turnManager.ResetTurn();
            }
            else if (table_Panel.currentMode.Equals(Table_Panel.gameMode.Running) && index != -1 && index < PlayerCore.playerTurn)
            {
                PlayerCore.playerTurn--;
            }

            if (roomUsers.Count.Equals(0))
            {
                if (table_Panel.newRound)
                {
                    table_Panel.newRound = false;
                    table_Panel.currentMode = Table_Panel.gameMode.Init;
                    table_Panel.StopCoroutine("BeginGame");
                }
                table_Panel.tableMsgObj.SetActive(false);
            }

            if (table_Panel.currentMode.Equals(Table_Panel.gameMode.Running))
            {
                if (PlayerCore.playerTurn.Equals(currentUser))
                {
                    currentUsers[PlayerCore.playerTurn].Sideshow();
                }
            }
            else
            {
                // The && order means CheckPlayerIsReady, which can start boot requests, runs only
                // in Start mode.
                if (table_Panel.currentMode.Equals(Table_Panel.gameMode.Start) && CheckPlayerIsReady() && currentUsers.Count > 0 )
                {
                    table_Panel.SplitCards();
                }
            }
        }
    }

    /// <summary>
    /// Ends a round that is left with a single active player: pays them the pot minus commission,
    /// the same way ShowWinner does, without a card reveal. Then it resets turn and name UI and
    /// starts the next round. winner comes from WinPlayer, so at least one current player must
    /// still be active.
    /// </summary>
    public void WinningPlayer()
    {
        User_Panel winner = WinPlayer();

        if (PhotonNetwork.isMasterClient)
        {
            amount = table_Panel.totalTableMoney;
            action_Type = Constants.Action_Type.win;
            SendWinApi(winner.userLoginId);
        }

        int tableCommission = table_Panel.totalTableMoney / int.Parse(UserProfile.Instance.appCommission);
        int totalEarnMoney = table_Panel.totalTableMoney - tableCommission;

        winner.FinalTotalMoney(totalEarnMoney);

        table_Panel.tableMsgObj.SetActive(true);
        table_Panel.winText.text = winner.userName + " has win the game !";
        winner.handsWon++;
        SoundManager.instance.winSound.Play();

        winner.borderCicle.enabled = false;
        winner.timerFillAmount.enabled = false;
        winner.winner.GetComponent<RawImage>().enabled = true;
        winner.winnerEffects.GetComponent<RawImage>().enabled = true;
        winner.winner.Play();
        winner.winnerEffects.Play();

        table_Panel.tableMoneyObj.SetActive(false);

        table_Panel.tableCoinAnimation.GetComponentInChildren<Text>().text = totalEarnMoney.ToString("#,#");
        table_Panel.tableCoinAnimation.Play(winner.animationClipNameIfWinforTableCoin);

        table_Panel.tableCommissionCoinAnimation.GetComponentInChildren<Text>().text = tableCommission.ToString("#,#");
        table_Panel.tableCommissionCoinAnimation.Play();

        // The table timer is set back to 10 seconds before the next round begins.
        table_Panel.timer = 10f;

        if (table_Panel.userTurnAnimation.GetComponent<RectTransform>().pivot.y < 2f)
        {
            table_Panel.userTurnAnimation.Play("TurnClose");
        }
        winner.username_Price.Stop();

        // Name and money labels are laid out differently for an opponent's panel and for the local
        // player's panel.
        if (!PhotonNetwork.player.UserId.Equals(winner.userId))
        {
            winner.userNameTxt.GetComponent<RectTransform>().pivot = new Vector2(25f, 0.5f);
            winner.moneyText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);

            winner.moneyText.gameObject.SetActive(true);
        }
        else
        {
            winner.userNameTxt.GetComponent<RectTransform>().pivot = new Vector2(-1f, 0.55f);
            winner.moneyText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.55f);

            winner.moneyText.gameObject.SetActive(true);

            if (winner.seenCardsObj)
            {
                winner.seenCardsObj.SetActive(false);
            }

            // For the local winner the card images are hidden and put back to texture 0, ready for
            // the next deal.
            for (int i = 0; i < winner.threeCards.Length; i++)
            {
                winner.threeCards[i].enabled = false;
                winner.threeCards[i].texture = cardTextures[0];
            }
        }

        PlayerCore.instance.turnManager.EndTurn();
        table_Panel.StartCoroutine("BeginNextRound");
    }

    /// <summary>
    /// After a one-second wait, finds the biggest net winner at the table and updates the crown. In
    /// AI mode net money is each room panel's round total minus its starting total; otherwise it is
    /// each connected player's "WinlostMoney" property, counted as 0 for players without it or who
    /// stood up or timed out. A top value of 0 or less clears every crown and the "CrownWin"
    /// property.
    /// </summary>
    public IEnumerator CrownWin()
    {
        yield return new WaitForSeconds(1f);

        if (roomUsers.Count.Equals(0))
        {
            yield break;
        }

        int high = 0;

        int[] tempMoney;

        if (aI_Player.aiPlayerMode)
        {
            tempMoney = new int[roomUsers.Count];
            for (int i = 0; i < roomUsers.Count; i++)
            {
                tempMoney[i] = roomUsers[i].updatedRoundTotalMoney - roomUsers[i].initialTotalMoney;
            }

            high = MaxValue(tempMoney);
        }
        else
        {
            tempMoney = new int[PhotonNetwork.playerList.Length];
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                if (PhotonNetwork.playerList[i].CustomProperties.ContainsKey("WinlostMoney")
                    && !PhotonNetwork.playerList[i].CustomProperties["StandUp"].Equals(1) && !PhotonNetwork.playerList[i].CustomProperties["TimeOut"].Equals(1))
                {
                    tempMoney[i] = (int)PhotonNetwork.playerList[i].CustomProperties["WinlostMoney"];
                }
                else
                {
                    tempMoney[i] = 0;
                }
            }

            high = MaxValue(tempMoney);
        }

        if (high <= 0)
        {
            for (int i = 0; i < roomUsers.Count; i++)
            {
                roomUsers[i].crownWinner.enabled = false;
            }

            Hashtable setProps = new Hashtable() { { "CrownWin", string.Empty } };
            PhotonNetwork.room.SetCustomProperties(setProps);
            yield break;
        }

        // Array.IndexOf returns the first match, so among equal top values the earliest player is
        // crowned.
        int winnerCrown = Array.IndexOf(tempMoney, high);

        // tempMoney follows playerList order in this mode, so the index picks the matching Photon
        // player; in AI mode no room property is written.
        if (!aI_Player.aiPlayerMode)
        {
            Hashtable setProps = new Hashtable() { { "CrownWin", PhotonNetwork.playerList[winnerCrown].UserId } };
            PhotonNetwork.room.SetCustomProperties(setProps);
        }
    }

    /// <summary>
    /// Returns the largest value by a linear scan; the array must not be empty, or reading temp[0]
    /// throws.
    /// </summary>
    int MaxValue(int[] temp)
    { 
        int max = temp[0];

        for (int i = 1; i < temp.Length; i++)
            if (temp[i] > max)
                max = temp[i];
        return max;
    }

    /// <summary>
    /// On the master client, moves turnNo to the next seat with an active player and sends it with
    /// event 11 to every client. The first call only sets turnNo to 0 and sends it, without
    /// checking that seat. Later calls advance one seat, wrapping at the seat count, then try up to
    /// five more seats; for example, with five seats, turnNo 4 wraps to 0, and if seat 0 is empty
    /// it moves on to 1. If no seat qualifies within those tries, the last value is sent anyway.
    /// </summary>
    public void D_Animation()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (turnNo.Equals(-1))
            {
                turnNo = 0;

                byte evCode1 = 11;
                object[] content1 = new object[] { turnNo };
                bool reliable1 = true;
                RaiseEventOptions raiseEventOptions1 = new RaiseEventOptions { Receivers = ReceiverGroup.All };
                PhotonNetwork.RaiseEvent(evCode1, content1, reliable1, raiseEventOptions1);
                return;
            }

            turnNo++;
            if (aI_Player.aiPlayerMode)
            {
                if (turnNo >= aI_Player.currentSeats.Length)
                {
                    turnNo = 0;
                }
            }
            else
            {
                if (turnNo >= UserProfile.Instance.currentSeats.Length)
                {
                    turnNo = 0;
                }
            }

            for (int i = 0; i < 5; i++)
            {
                if (CheckExistPlayers())
                {
                    break;
                }
                else
                {
                    turnNo++;

                    if (aI_Player.aiPlayerMode)
                    {
                        if (turnNo >= aI_Player.currentSeats.Length)
                        {
                            turnNo = 0;
                        }
                    }
                    else
                    {
                        if (turnNo >= UserProfile.Instance.currentSeats.Length)
                        {
                            turnNo = 0;
                        }
                    }
                }
            }

            byte evCode = 11;
            object[] content = new object[] { turnNo };
            bool reliable = true;
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
        }
    }

    /// <summary>
    /// True when the seat at turnNo holds a user ID and a room panel with that ID has neither stood
    /// up nor packed. It reads the AI seat list in AI mode and the Photon seat list otherwise, and
    /// turnNo must be a valid index into that list.
    /// </summary>
    bool CheckExistPlayers()
    {
        if (aI_Player.aiPlayerMode)
        {
            if (aI_Player.currentSeats[turnNo].Equals(string.Empty))
            {
                return false;
            }

            for (int i = 0; i < roomUsers.Count; i++)
            {
                if (roomUsers[i].userId == aI_Player.currentSeats[turnNo]
                    && roomUsers[i].status != User_Panel.statusClicked.StandUp
                    && roomUsers[i].status != User_Panel.statusClicked.Packed)
                {
                    return true;
                }
            }
        }
        else
        {
            if (UserProfile.Instance.currentSeats[turnNo].Equals(string.Empty))
            {
                return false;
            }

            for (int i = 0; i < roomUsers.Count; i++)
            {
                if (roomUsers[i].userId == UserProfile.Instance.currentSeats[turnNo]
                    && roomUsers[i].status != User_Panel.statusClicked.StandUp
                    && roomUsers[i].status != User_Panel.statusClicked.Packed)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Started by name, so the request runs as a coroutine on this object and uses amount and
    /// action_Type as they stand when it starts.
    /// </summary>
    public void SendTableApi()
    {
        StartCoroutine("SendTableAction");

    }

    /// <summary>
    /// Posts one table action for the logged-in user, with the current round, amount and action
    /// type. A network or HTTP error is only logged, and the action is not sent again; on success
    /// the nested "response" object's message is logged whether its type is "True" or not.
    /// </summary>
    IEnumerator SendTableAction()
    {
        WWWForm form = new WWWForm();
        form.AddField("c_key", "YOUR_CONSUMER_KEY");
        form.AddField("c_secret", "YOUR_CONSUMER_SECRET");
        form.AddField("user_id", UserProfile.Instance.loginUserID);
        form.AddField("table_id", UserProfile.Instance.tableId);
        form.AddField("round_unique_id", round_Id);
        form.AddField("amount", amount.ToString());
        form.AddField("action_type", action_Type.ToString());

        UnityWebRequest www = UnityWebRequest.Post("https://cardgame.example/wservice/v0.2/table_action.php", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            JSON_Object data = new JSON_Object(www.downloadHandler.text);
            JSON_Object data3 = new JSON_Object(data.getString("response"));
            var typeString = data3.getString("type");
            var message = data3.getString("responseMsg");

            if (typeString.Equals("True"))
            {
                Debug.Log(message);

            }
            else
            {
                Debug.Log(message);
            }

        }

        www.Dispose();
    }

    /// <summary>
    /// Same request as SendTableAction, but charged to the given user ID; CheckPlayerIsReady uses
    /// it for players who went inactive before the round.
    /// </summary>
    IEnumerator SendInactiveUserBootAmountAction(string userId)
    {
        WWWForm form = new WWWForm();
        form.AddField("c_key", "YOUR_CONSUMER_KEY");
        form.AddField("c_secret", "YOUR_CONSUMER_SECRET");
        form.AddField("user_id", userId);
        form.AddField("table_id", UserProfile.Instance.tableId);
        form.AddField("round_unique_id", round_Id);
        form.AddField("amount", amount.ToString());
        form.AddField("action_type", action_Type.ToString());

        UnityWebRequest www = UnityWebRequest.Post("https://cardgame.example/wservice/v0.2/table_action.php", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            JSON_Object data = new JSON_Object(www.downloadHandler.text);
            JSON_Object data3 = new JSON_Object(data.getString("response"));
            var typeString = data3.getString("type");
            var message = data3.getString("responseMsg");

            if (typeString.Equals("True"))
            {
                Debug.Log(message);

            }
            else
            {
                Debug.Log(message);
            }

        }

        www.Dispose();
    }

    /// <summary>
    /// Started by name, like SendTableApi; the form takes amount and action_Type before the
    /// coroutine first yields.
    /// </summary>
    public void SendWinApi(string userId)
    {
        StartCoroutine("SendWinAction", userId);
    }

    /// <summary>
    /// Posts a win or draw payout for one user and keeps trying until the request succeeds, so a
    /// network fault delays it rather than dropping it.
    /// </summary>
    IEnumerator SendWinAction(string userId)
    {
        WWWForm form = new WWWForm();
        form.AddField("c_key", "YOUR_CONSUMER_KEY");
        form.AddField("c_secret", "YOUR_CONSUMER_SECRET");
        form.AddField("user_id", userId);
        form.AddField("table_id", UserProfile.Instance.tableId);
        form.AddField("round_unique_id", round_Id);
        form.AddField("amount", amount.ToString());
        form.AddField("action_type", action_Type.ToString());

        UnityWebRequest www = UnityWebRequest.Post("https://cardgame.example/wservice/v0.2/table_action.php", form);
        yield return www.SendWebRequest();

        // The payout must reach the server: the same form is sent again until it goes through.
        while (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            // A UnityWebRequest can be sent only once, so each retry disposes the failed request
            // and builds a new one from the same form.
            www.Dispose();
            yield return new WaitForSeconds(2f);
            www = UnityWebRequest.Post("https://cardgame.example/wservice/v0.2/table_action.php", form);
            yield return www.SendWebRequest();
        }

        JSON_Object data = new JSON_Object(www.downloadHandler.text);
        JSON_Object data3 = new JSON_Object(data.getString("response"));
        var typeString = data3.getString("type");
        var message = data3.getString("responseMsg");

        if (typeString.Equals("True"))
        { 
            Debug.Log(message);

        }
        else
        {
            Debug.Log(message);
        }

        www.Dispose();
    }

    /// <summary>
    /// Fetches a unique code from the server, stores it in round_Id and sends it to the other
    /// clients with event 12. On a network or HTTP error round_Id is left unchanged and nothing is
    /// sent.
    /// </summary>
    IEnumerator GetUniqueRoundId()
    {
        WWWForm form = new WWWForm();
        form.AddField("c_key", "YOUR_CONSUMER_KEY");
        form.AddField("c_secret", "YOUR_CONSUMER_SECRET");

        UnityWebRequest www = UnityWebRequest.Post("https://cardgame.example/wservice/v0.2/generate_unique_code.php", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            JSON_Object data = new JSON_Object(www.downloadHandler.text);
            JSON_Object data2 = new JSON_Object(data.getString("response"));
            JSON_Object data3 = new JSON_Object(data2.getString("responseData"));

            round_Id = data3.getString("unique_code");

            byte evCode = 12;
            object[] content = new object[] { round_Id };
            bool reliable = true;
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
            PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
        }

        www.Dispose();
    }

    /// <summary>
    /// Starts Get_Money, which refreshes the logged-in user's balance.
    /// </summary>
    public void GetMoney()
    {
        StartCoroutine("Get_Money");
    }

    /// <summary>
    /// Reads the user's balance into UserProfile.Instance.totalMoney when the response type is
    /// "True"; int.Parse throws if "user_balance" is not a whole number.
    /// </summary>
    IEnumerator Get_Money()
    {
        WWWForm form = new WWWForm();
        form.AddField("c_key", "YOUR_CONSUMER_KEY");
        form.AddField("c_secret", "YOUR_CONSUMER_SECRET");
        form.AddField("user_id", UserProfile.Instance.loginUserID);

        UnityWebRequest www = UnityWebRequest.Post("https://cardgame.example/wservice/v0.2/get_money_by_user.php", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            JSON_Object data = new JSON_Object(www.downloadHandler.text);
            JSON_Object data3 = new JSON_Object(data.getString("response"));

            var typeString = data3.getString("type");

            if (typeString.Equals("True"))
            {
                JSON_Object data4 = new JSON_Object(data3.getString("responseData"));

                var totalMoney = data4.getString("user_balance");
                UserProfile.Instance.totalMoney = int.Parse(totalMoney);
            }
            else
            {
                Debug.Log(data3.getString("responseMsg"));
            }
        }

        www.Dispose();
    }

    #region -------- Photon Custom Property ----------------

    /// <summary>
    /// Puts a player into the first empty seat of the room's seating property, unless they already
    /// have a seat. The string is rebuilt as the earlier entries, the new ID and the later entries;
    /// for example, "a,,c,," with player p becomes "a,p,c,,". The string is split into five slots,
    /// and the local seat array is updated to match; if no slot is empty, nothing is written.
    /// </summary>
    public void SeatsArrange(PhotonPlayer photonPlayer)
    {
        string currentSeats = (string)PhotonNetwork.room.CustomProperties["SeatingArrangement"];
        UserProfile.Instance.currentSeats = currentSeats.Split(',');

        var seatArrangement = string.Empty;

        if (!UserProfile.Instance.currentSeats.Contains(photonPlayer.UserId))
        {
            for (int i = 0; i < UserProfile.Instance.currentSeats.Length; i++)
            {
                if (UserProfile.Instance.currentSeats[i].Equals(string.Empty))
                {
                    if (i.Equals(0))
                    {
                        seatArrangement += photonPlayer.UserId + "," + UserProfile.Instance.currentSeats[1] + "," + UserProfile.Instance.currentSeats[2] + "," + UserProfile.Instance.currentSeats[3] + "," + UserProfile.Instance.currentSeats[4];
                    }
                    else if (i.Equals(1))
                    {
                        seatArrangement += photonPlayer.UserId + "," + UserProfile.Instance.currentSeats[2] + "," + UserProfile.Instance.currentSeats[3] + "," + UserProfile.Instance.currentSeats[4];
                    }
                    else if (i.Equals(2))
                    {
                        seatArrangement += photonPlayer.UserId + "," + UserProfile.Instance.currentSeats[3] + "," + UserProfile.Instance.currentSeats[4];
                    }
                    else if (i.Equals(3))
                    {
                        seatArrangement += photonPlayer.UserId + "," + UserProfile.Instance.currentSeats[4];
                    }
                    else
                    {
                        seatArrangement += photonPlayer.UserId;
                    }

                    Hashtable setProps = new Hashtable() { { "SeatingArrangement", seatArrangement } };
                    PhotonNetwork.room.SetCustomProperties(setProps);

                    UserProfile.Instance.currentSeats[i] = photonPlayer.UserId;

                    break;
                }
                else
                {
                    // Entries before the empty slot are copied unchanged, each followed by a
                    // comma.
                    seatArrangement += UserProfile.Instance.currentSeats[i] + ",";
                }
            }
        }
        seats = (string)PhotonNetwork.room.CustomProperties["SeatingArrangement"];
    }

    /// <summary>
    /// Writes UserProfile.Instance.currentSeats back to the room as one comma-separated string; the
    /// comma after index 4 is left out, so five slots give four commas.
    /// </summary>
    public void SetSeatProperty()
    {
        var seatArrangement = string.Empty;

        for (int i = 0; i < UserProfile.Instance.currentSeats.Length; i++)
        {
            if (i.Equals(4))
            {
                seatArrangement += UserProfile.Instance.currentSeats[i];
            }
            else
            {
                seatArrangement += UserProfile.Instance.currentSeats[i] + ",";
            }
        }

        Hashtable setProps = new Hashtable() { { "SeatingArrangement", seatArrangement } };
        PhotonNetwork.room.SetCustomProperties(setProps);
        seats = (string)PhotonNetwork.room.CustomProperties["SeatingArrangement"];
    }

    /// <summary>
    /// Refreshes the local seat list from the room property and looks up the local player's seat;
    /// seatNo is -1 when the player has no seat.
    /// </summary>
    public void GetSeatNo()
    {
        string currentSeats = (string)PhotonNetwork.room.CustomProperties["SeatingArrangement"];
        UserProfile.Instance.currentSeats = currentSeats.Split(',');

        UserProfile.Instance.seatNo = Array.IndexOf(UserProfile.Instance.currentSeats, PhotonNetwork.player.UserId);
    }

    #endregion
}
