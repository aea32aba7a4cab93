/*
 * Runs the round cycle for one client. BeginNextRound resets seats after a hand, may leave AI
 * mode, and starts BeginGame for Photon play or BeginAIGame; both count down the timer, rebuild
 * CardManager's currentUsers from roomUsers and mark players ready. SplitCards then starts the
 * deal on the CardManager, and the button handlers set CardManager's action type and amount before
 * calling SendTableApi. Shared state lives on CardManager.instance, where currentUser indexes
 * currentUsers, so that index is recomputed whenever currentUsers is rebuilt. Photon events 6, 7
 * and 8 carry countdown sync, ready status and pack, and newRound and isSplit keep a countdown or
 * a deal from starting twice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

using System.IO;

public class Table_Panel : MonoBehaviour
{
    [Header("Texts")]
    public Text totalTableMoneyTxt;
    public Text winText;
    public Text bootMoneyText;

    [Header("UserDetails")]
    public Text userNameText;
    public Text userTotalMoneyText;

    [Header("Buttons")]
    public Button plusButton;
    public Button minusButton;
    public Button showButton;
    public Button chaalButton;
    public Button packButton;

    [Header("RawImage")]
    public RawImage showImage;
    public RawImage blindImage;

    [Header("Textures")]
    public Texture[] showTextures;
    public Texture[] blindTextures;

    [Header("TableValues")]
    public int bootAmount = 50;
    public int potLimit = 50000;
    public float chaalTimer = 10f;
    /// <summary>
    /// Countdown in seconds before a round; ResetAll sets it to 10 and the begin coroutines
    /// subtract one each second.
    /// </summary>
    public float timer;
    public int totalTableMoney = 0;
    /// <summary>
    /// Blind count that the table info panel uses to compute the chaal limit.
    /// </summary>
    public const int no_of_Blinds = 2;
    public const int maxBetPlus = 1;
    public int currentBetPlus = 0;

    [Header("TableMode")]
    public gameMode currentMode;

    [Header("Animation")]
    public Animation userTurnAnimation;
    public Animation tableCoinAnimation;
    public Animation tableCommissionCoinAnimation;
    public Animation captureAnimation;
    public Animation throwCardAnimation;

    [Header("Extra")]
    public bool newRound = false;
    /// <summary>
    /// Set by PlusBootClick and cleared by MinusBootClick; BlindClick and ShowClick commit the
    /// raised boot through SetBootAmount while it is set.
    /// </summary>
    public bool isPlusClicked;
    /// <summary>
    /// Lets SplitCards deal only once per round; ResetAll clears it.
    /// </summary>
    bool isSplit;
    public GameObject tableMoneyObj, tableMsgObj, userMoneyObj;

    /// <summary>
    /// Here currentMode is set to Init by ResetAll and to Start by BeginNextRound, and is sent with
    /// event 6.
    /// </summary>
    public enum gameMode
    {
        Init,
        Start,
        Running,
        Pause,
        Stop,
    }


    /// <summary>
    /// ResetAll follows CardManager's reset event only while this panel is enabled; OnDisable
    /// removes the handler again.
    /// </summary>
    private void OnEnable()
    {
        CardManager.reset += ResetAll;

    }
    private void OnDisable()
    {
        CardManager.reset -= ResetAll;
    }

    /// <summary>
    /// Doubles the boot maxBetPlus times; with 1, a boot of 50 gives 100.
    /// </summary>
    private int CalculateMaxBetValue()
    {
        int maxBootAmount = bootAmount;
        for (int i = 0; i < maxBetPlus; i++)
        {
            maxBootAmount += maxBootAmount;
        }
        return maxBootAmount;
    }

    /// <summary>
    /// Returns the table to its pre-round state: boot reloaded from CardManager, pot zeroed, raise
    /// and split flags cleared, pot and message objects hidden, and a 10 second countdown.
    /// </summary>
    public void ResetAll()
    {
        currentMode = gameMode.Init;
        isSplit = false;
        timer = 10f;
        bootAmount = CardManager.instance.bootAmount;
        totalTableMoney = 0;
        currentBetPlus = 0;
        isPlusClicked = false;
        tableMoneyObj.SetActive(false);
        tableMsgObj.SetActive(false);
    }

    /// <summary>
    /// Applies remote players' Photon custom properties to their seats. TimeOut = 1 times the
    /// matching seat out, and StandUp = 1 drops it from currentUsers. The local player is skipped
    /// in both checks, and Equals(1) matches only a boxed int 1.
    /// </summary>
    void CheckPlayersTimeOutStatus()
    {
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (PhotonNetwork.playerList[i].CustomProperties.ContainsKey("TimeOut")
                && PhotonNetwork.playerList[i].CustomProperties["TimeOut"].Equals(1)
                && !PhotonNetwork.playerList[i].UserId.Equals(PhotonNetwork.player.UserId))
            {
                // Seats are matched to Photon players by user id.
                for (int j = 0; j < CardManager.instance.roomUsers.Count; j++)
                {
                    if (CardManager.instance.roomUsers[j].userId.Equals(PhotonNetwork.playerList[i].UserId))
                    {
                        CardManager.instance.roomUsers[j].TimeOutPlayerAfterNewGameBegins();
                    }
                }
            }
            
            if (PhotonNetwork.playerList[i].CustomProperties.ContainsKey("StandUp")
                && PhotonNetwork.playerList[i].CustomProperties["StandUp"].Equals(1)
                && !PhotonNetwork.playerList[i].UserId.Equals(PhotonNetwork.player.UserId))
            {
                for (int j = 0; j < CardManager.instance.roomUsers.Count; j++)
                {
                    if (CardManager.instance.roomUsers[j].userId.Equals(PhotonNetwork.playerList[i].UserId)
                        && CardManager.instance.currentUsers.Contains(CardManager.instance.roomUsers[j]))
                    {
                        CardManager.instance.currentUsers.Remove(CardManager.instance.roomUsers[j]);
                    }
                }
            }
        }
    }

    IEnumerator BeginGame()
    {
        Debug.Log("BeginGame");

        // Marks a countdown as running and hides the pot text until the round starts.
        newRound = true;
        totalTableMoneyTxt.enabled = false;
        tableMsgObj.SetActive(true);
        CheckPlayersTimeOutStatus();
        CardManager.instance.D_Animation();
        // Only the master client asks for a round id.
        if (PhotonNetwork.isMasterClient)
        {
            CardManager.instance.StartCoroutine("GetUniqueRoundId");
        }
        // currentUsers stays empty through the countdown and is rebuilt when the timer reaches
        // zero.
        CardManager.instance.currentUsers.Clear();
        while (true)
        {
            winText.text = "New Round will begin in " + timer + " Seconds !";

            // Starting at 10, the label shows 10, 9, and so on down to 0, and then this branch
            // runs, about ten seconds in.
            if (timer <= 0f)
            {
                CardManager.instance.ResetPlayers();
                // The "#,#" format prints an empty string for zero, so a zero pot falls back to
                // plain ToString.
                if (totalTableMoney > 0)
                {
                    totalTableMoneyTxt.text = totalTableMoney.ToString("#,#");
                }
                else
                {
                    totalTableMoneyTxt.text = totalTableMoney.ToString();
                }
                totalTableMoneyTxt.enabled = true;
                for (int i = 0; i < CardManager.instance.roomUsers.Count; i++)
                {
                    // Seats that stood up or packed are left out of the new round.
                    if (CardManager.instance.roomUsers[i].status != User_Panel.statusClicked.StandUp && CardManager.instance.roomUsers[i].status != User_Panel.statusClicked.Packed)
                    {
                        CardManager.instance.currentUsers.Add(CardManager.instance.roomUsers[i]);
                    }
                }
                // currentUser indexes currentUsers, so it is recomputed after the rebuild; if the
                // local player is not in the list, it keeps its old value.
                for (int i = 0; i < CardManager.instance.currentUsers.Count; i++)
                {
                    if (PhotonNetwork.player.UserId.Equals(CardManager.instance.currentUsers[i].userId))
                    {
                        CardManager.instance.currentUser = i;
                    }
                }
                for (int i = 0; i < CardManager.instance.currentUsers.Count; i++)
                {
                    // Stops the dObj animation started by D_Animation and restores its scale.
                    CardManager.instance.currentUsers[i].dObj.GetComponent<Animation>().Stop();
                    CardManager.instance.currentUsers[i].dObj.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                for (int i = 0; i < CardManager.instance.currentUsers.Count; i++)
                {
                    // Counts one more hand played for each seat in the round.
                    CardManager.instance.currentUsers[i].handsPlay += 1;
                }
                winText.text = "Waiting for Players to be Ready !";
                yield return new WaitForSeconds(1f);
                // Only a local player who has neither stood up nor timed out marks itself ready;
                // both properties are read directly, so both must already be set.
                if (!PhotonNetwork.player.CustomProperties["StandUp"].Equals(1) && !PhotonNetwork.player.CustomProperties["TimeOut"].Equals(1))
                {
                    CardManager.instance.currentUsers[CardManager.instance.currentUser].status = User_Panel.statusClicked.IsReady;
                    StartCoroutine("checkInternetConnectionToSendReadyStatus");
                    
                }
                newRound = false;
                // The loop has no break; stopping the coroutine by name ends it at the following
                // wait.
                StopCoroutine("BeginGame");
            }

            yield return new WaitForSeconds(1f);

            timer -= 1;

           
        }
    }

    /// <summary>
    /// Waits until the device reports any network reachability, then 0.2 seconds more, and reliably
    /// broadcasts event 7 with the local seat's user id and status to every client, the sender
    /// included.
    /// </summary>
    IEnumerator checkInternetConnectionToSendReadyStatus()
    {
        yield return new WaitUntil(() => Application.internetReachability != NetworkReachability.NotReachable);
        yield return new WaitForSeconds(0.2f);
        byte evCode = 7;
        object[] content = new object[] { CardManager.instance.currentUsers[CardManager.instance.currentUser].userId, CardManager.instance.currentUsers[CardManager.instance.currentUser].status };
        bool reliable = true;
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
        StopCoroutine("checkInternetConnectionToSendReadyStatus");
    }



    /// <summary>
    /// AI version of BeginGame with the same countdown and rebuild. Seats 0 and 1 are forced ready,
    /// only stood-up seats are excluded, and no ready event is sent. When the timer runs out it
    /// starts StartAIGame and posts the boot action for the AI player.
    /// </summary>
    IEnumerator BeginAIGame()
    {
        newRound = true;
        totalTableMoneyTxt.enabled = false;
        tableMsgObj.SetActive(true);
        CardManager.instance.D_Animation();
        if (PhotonNetwork.isMasterClient)
        {
            CardManager.instance.StartCoroutine("GetUniqueRoundId");
        }
        CardManager.instance.currentUsers.Clear();
        while (true)
        {
            winText.text = "New Round will begin in " + timer + " Seconds !";

            if (timer <= 0f)
            {
                // Here newRound is cleared at the start of the zero branch, not after a ready wait
                // as in BeginGame.
                newRound = false;
                CardManager.instance.ResetPlayers();
                if (totalTableMoney > 0)
                {
                    totalTableMoneyTxt.text = totalTableMoney.ToString("#,#");
                }
                else
                {
                    totalTableMoneyTxt.text = totalTableMoney.ToString();
                }
                totalTableMoneyTxt.enabled = true;
                tableMoneyObj.SetActive(true);
                // Indexes 0 and 1 directly, so roomUsers must hold at least two seats.
                CardManager.instance.roomUsers[0].status = User_Panel.statusClicked.IsReady;
                CardManager.instance.roomUsers[1].status = User_Panel.statusClicked.IsReady;
                for (int i = 0; i < CardManager.instance.roomUsers.Count; i++)
                {
                    if (CardManager.instance.roomUsers[i].status != User_Panel.statusClicked.StandUp)
                    {
                        CardManager.instance.currentUsers.Add(CardManager.instance.roomUsers[i]);
                    }
                }
                for (int i = 0; i < CardManager.instance.currentUsers.Count; i++)
                {
                    if (PhotonNetwork.player.UserId.Equals(CardManager.instance.currentUsers[i].userId))
                    {
                        CardManager.instance.currentUser = i;
                    }
                }
                for (int i = 0; i < CardManager.instance.currentUsers.Count; i++)
                {
                    CardManager.instance.currentUsers[i].dObj.GetComponent<Animation>().Stop();
                    CardManager.instance.currentUsers[i].dObj.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                for (int i = 0; i < CardManager.instance.currentUsers.Count; i++)
                {
                    CardManager.instance.currentUsers[i].handsPlay += 1;
                }
                CardManager.instance.StartCoroutine("StartAIGame");

                // The AI player's counter restarts at 0 and it posts a boot action of bootAmount.
                CardManager.instance.aI_Player.counter = 0;
                CardManager.instance.aI_Player.action_Type = Constants.Action_Type.boot;
                CardManager.instance.aI_Player.amount = bootAmount;
                CardManager.instance.aI_Player.SendTableApi();
                StopCoroutine("BeginAIGame");
            }
            yield return new WaitForSeconds(1f);

            timer -= 1;


        }
    }

    /// <summary>
    /// Deals once per round and needs at least two seats and an unset isSplit. Every current user
    /// becomes blind; the master client runs StartGame and the others run SplitCardsPhoton.
    /// </summary>
    public void SplitCards()
    {
        if (CardManager.instance.roomUsers.Count < 2)
        {
            return;
        }
        if (!isSplit)
        {
            for (int i = 0; i < CardManager.instance.currentUsers.Count; i++)
            {
                if (PhotonNetwork.player.UserId.Equals(CardManager.instance.currentUsers[i].userId))
                {
                    CardManager.instance.currentUser = i;
                }
            }
            for (int i = 0; i < CardManager.instance.currentUsers.Count; i++)
            {
                CardManager.instance.currentUsers[i].status = User_Panel.statusClicked.IsBlind;
            }
            isSplit = true;
            tableMoneyObj.SetActive(true);
            if (PhotonNetwork.isMasterClient)
            {
                CardManager.instance.StartCoroutine("StartGame");
            }
            else
            {
                CardManager.instance.StartCoroutine("SplitCardsPhoton");
            }
        }

    }

    /// <summary>
    /// Adds money to the pot and refreshes the label one second later.
    /// </summary>
    public void UpdateTableMoney(int money)
    {
        totalTableMoney += money;
        Invoke("UpdateTableMoneyAfterAnimation", 1f);
    }

    /// <summary>
    /// Replaces the pot with the given total instead of adding to it; the label refresh is likewise
    /// delayed one second.
    /// </summary>
    public void ShowTableMoney(int money)
    {
        totalTableMoney = money;
        Invoke("UpdateTableMoneyAfterAnimation", 1f);
    }

    void UpdateTableMoneyAfterAnimation()
    {
        if (totalTableMoney > 0)
        {
            totalTableMoneyTxt.text = totalTableMoney.ToString("#,#");
        }
        else
        {
            totalTableMoneyTxt.text = totalTableMoney.ToString();
        }
    }

    /// <summary>
    /// Five seconds after a hand, clears the round, resets the seats still in play, may leave AI
    /// mode, and after one more second starts the next countdown if at least two users are active.
    /// </summary>
    IEnumerator BeginNextRound()
    {

        yield return new WaitForSeconds(5f);
        CardManager.instance.currentUsers.Clear();
        CardManager.instance.OnReset();
        if (!CardManager.instance.aI_Player.aiPlayerMode)
        {
            // In Photon mode a seat is reset only if its player has neither stood up nor timed
            // out; Photon players with no matching seat are ignored.
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                for (int j = 0; j < CardManager.instance.roomUsers.Count; j++)
                {
                    if (PhotonNetwork.playerList[i].UserId == CardManager.instance.roomUsers[j].userId
                        && !PhotonNetwork.playerList[i].CustomProperties["StandUp"].Equals(1))
                    {
                        if (!PhotonNetwork.playerList[i].CustomProperties["TimeOut"].Equals(1))
                        {
                            CardManager.instance.roomUsers[j].OpponentStopAnimation();
                            CardManager.instance.roomUsers[j].ResetAll();
                        }
                    }
                }
            }
        }
        else
        {
            // In AI mode every seat that has not stood up is reset.
            for (int i = 0; i < CardManager.instance.roomUsers.Count; i++)
            {
                if (CardManager.instance.roomUsers[i].status != User_Panel.statusClicked.StandUp)
                {
                    CardManager.instance.roomUsers[i].OpponentStopAnimation();
                    CardManager.instance.roomUsers[i].ResetAll();
                }
            }
        }

        if (CardManager.instance.aI_Player.aiPlayerMode)
        {
            // AI mode ends when a second Photon player is present, or when the local player has
            // timed out or stood up. The AI seat is then deactivated and removed from roomUsers,
            // its five-slot seat array is cleared, and the room property AIMode is set to 0.
            if (PhotonNetwork.playerList.Length >= 2)
            {
                CardManager.instance.aI_Player.currentSeats = new string[5];
                CardManager.instance.roomUsers[CardManager.instance.aI_Player.seatNo].DeactivatePanels();
                // RemoveAt shifts every later seat down one index.
                CardManager.instance.roomUsers.RemoveAt(CardManager.instance.aI_Player.seatNo);
                CardManager.instance.aI_Player.aiPlayerMode = false;
                CardManager.instance.aI_Player.noPlayersInRoom = false;
                ExitGames.Client.Photon.Hashtable AIModeProperties = new ExitGames.Client.Photon.Hashtable();
                AIModeProperties.Add("AIMode", 0);

                PhotonNetwork.room.SetCustomProperties(AIModeProperties);
                // Stopped by name, the coroutine is not resumed after the next wait, so this pass
                // starts no round.
                StopCoroutine("BeginNextRound");
            }
            else if (PhotonNetwork.player.CustomProperties["TimeOut"].Equals(1) || PhotonNetwork.player.CustomProperties["StandUp"].Equals(1))
            {
                CardManager.instance.aI_Player.currentSeats = new string[5];
                CardManager.instance.roomUsers[CardManager.instance.aI_Player.seatNo].DeactivatePanels();
                CardManager.instance.roomUsers.RemoveAt(CardManager.instance.aI_Player.seatNo);
                CardManager.instance.aI_Player.aiPlayerMode = false;
                CardManager.instance.aI_Player.noPlayersInRoom = false;
                ExitGames.Client.Photon.Hashtable AIModeProperties = new ExitGames.Client.Photon.Hashtable();
                AIModeProperties.Add("AIMode", 0);
                PhotonNetwork.room.SetCustomProperties(AIModeProperties);
                StopCoroutine("BeginNextRound");
            }
        }

        yield return new WaitForSeconds(1f);
        // Start is set before the check so that event 6 carries it.
        currentMode = gameMode.Start;
        if (CardManager.instance.CheckActiveUsers() >= 2)
        {
            if (CardManager.instance.aI_Player.aiPlayerMode)
            {
                StartCoroutine("BeginAIGame");
            }
            else
            {
                // Skips BeginGame when a countdown is already running.
                if (!newRound)
                {
                    StartCoroutine("BeginGame");
                }
                byte evCode = 6;
                // Event 6 sends the timer, the mode and the roomUsers count minus one to the other
                // clients only; the sender runs its own countdown.
                object[] content = new object[] { timer, currentMode, CardManager.instance.roomUsers.Count - 1 };
                bool reliable = true;
                RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
                PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
            }
        }
        StopCoroutine("BeginNextRound");
    }

    /// <summary>
    /// Packs the local seat and, outside AI mode, broadcasts event 8 to all clients with the seat
    /// index in both slots.
    /// </summary>
    public void PackPhotonClick()
    {
        CardManager.instance.table_Panel.userTurnAnimation.Play("TurnClose");
        CardManager.instance.currentUsers[CardManager.instance.currentUser].PackPhotonPlayer();
        if (!CardManager.instance.aI_Player.aiPlayerMode)
        {
            byte evCode = 8;
            object[] content = new object[] { CardManager.instance.currentUser, CardManager.instance.currentUser };
            bool reliable = true;
            RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
        }
    }

    /// <summary>
    /// Plays a chaal. A pending raise is committed first, the action is chal if the cards are seen
    /// and blind if not, and the seat's boot amount is sent before the turn ends.
    /// </summary>
    public void BlindClick()
    {
        SoundManager.instance.coinSound.Play();
        if (isPlusClicked)
        {
            CardManager.instance.SetBootAmount();
        }
        if (CardManager.instance.currentUsers[CardManager.instance.currentUser].isSeenCards)
        {
            CardManager.instance.action_Type = Constants.Action_Type.chal;
        }
        else
        {
            CardManager.instance.action_Type = Constants.Action_Type.blind;
        }
        CardManager.instance.amount = CardManager.instance.currentUsers[CardManager.instance.currentUser].bootAmount;
        CardManager.instance.SendTableApi();
        PlayerCore.instance.MakeTurn();
    }

    /// <summary>
    /// Ignored if show was already clicked. With unseen cards it opens the throw-card panel in show
    /// mode, and ThrowCard finishes the show. With seen cards the show button's texture picks show
    /// (showTextures[1]) or sideshow.
    /// </summary>
    public void ShowClick()
    {
        if(CardManager.instance.currentUsers[CardManager.instance.currentUser].isShowClicked) {
            return;
        }
        if (isPlusClicked)
        {
            CardManager.instance.SetBootAmount();
        }
        SoundManager.instance.coinSound.Play();
        if (!CardManager.instance.currentUsers[CardManager.instance.currentUser].isSeenCards)
        {
            CardManager.instance.throwCard_Panel.user_Panel = CardManager.instance.currentUsers[CardManager.instance.currentUser];
            CardManager.instance.throwCard_Panel.isShowClicked = true;
            CardManager.instance.throwCard_Panel.Open();
        }
        else
        {
            if (((Texture)showImage.texture).Equals(showTextures[1]))
            {
                CardManager.instance.action_Type = Constants.Action_Type.show;

            }
            else
            {
                CardManager.instance.action_Type = Constants.Action_Type.sideshow;

            }
            CardManager.instance.amount = CardManager.instance.currentUsers[CardManager.instance.currentUser].bootAmount;
            CardManager.instance.SendTableApi();
            CardManager.instance.table_Panel.userTurnAnimation.Play("TurnClose");
            PlayerCore.instance.ShowGame();
        }
    }

    /// <summary>
    /// Raises the boot one step and leaves only the opposite button usable, so at most one raise is
    /// pending. If the seat's money is below the new boot, chaal and show are disabled; otherwise
    /// chaal is enabled and the seat's Sideshow is called.
    /// </summary>
    public void PlusBootClick() {
        plusButton.interactable = false;
        minusButton.interactable = true;
        CardManager.instance.PlusBootAmount();
        bootMoneyText.text = CardManager.instance.currentUsers[CardManager.instance.currentUser].bootAmount.ToString("#,#");
        isPlusClicked = true;
        if (CardManager.instance.currentUsers[CardManager.instance.currentUser].totalMoney < CardManager.instance.currentUsers[CardManager.instance.currentUser].bootAmount)
        {
            CardManager.instance.table_Panel.chaalButton.interactable = false;
            CardManager.instance.table_Panel.showButton.interactable = false;
        }
        else
        {
            CardManager.instance.table_Panel.chaalButton.interactable = true;
            CardManager.instance.currentUsers[CardManager.instance.currentUser].Sideshow();
        }
    }

    /// <summary>
    /// Undoes the raise with the same money check, and clears isPlusClicked so the next chaal does
    /// not call SetBootAmount.
    /// </summary>
    public void MinusBootClick() {
        minusButton.interactable = false;
        plusButton.interactable = true;
        CardManager.instance.MinusBootAmount();
        bootMoneyText.text = CardManager.instance.currentUsers[CardManager.instance.currentUser].bootAmount.ToString("#,#");
        isPlusClicked = false;
        if (CardManager.instance.currentUsers[CardManager.instance.currentUser].totalMoney < CardManager.instance.currentUsers[CardManager.instance.currentUser].bootAmount)
        {
            CardManager.instance.table_Panel.chaalButton.interactable = false;
            CardManager.instance.table_Panel.showButton.interactable = false;
        }
        else
        {
            CardManager.instance.table_Panel.chaalButton.interactable = true;
            CardManager.instance.currentUsers[CardManager.instance.currentUser].Sideshow();
        }
    }

    public void SettingClick()
    {
        SoundManager.instance.buttonSound.Play();
        CardManager.instance.setting_Panel.Open();
    }

    /// <summary>
    /// Switching tables is allowed only in a visible room outside AI mode.
    /// </summary>
    public void BackClick()
    {

        SoundManager.instance.buttonSound.Play();
        if (PhotonNetwork.room.IsVisible && !CardManager.instance.aI_Player.aiPlayerMode)
        {
            CardManager.instance.backTable_Panel.switchTableBT.interactable = true;
        }
        else
        {
            CardManager.instance.backTable_Panel.switchTableBT.interactable = false;
        }

        CardManager.instance.backTable_Panel.Open();
    }

    public void TableInfoClick()
    {
        SoundManager.instance.buttonSound.Play();
        CardManager.instance.tableInfo_Panel.Open();
    }

    public void GameInfoClick()
    {
        SoundManager.instance.buttonSound.Play();
        // The scroll rect is enabled one second after the panel opens.
        CardManager.instance.gameInfo_Panel.Invoke("EnableScrollRect", 1f);
        CardManager.instance.gameInfo_Panel.Open();
    }
    string filename;
    string path;
    /// <summary>
    /// ScreenCapture writes the file at the end of the frame, not at once, so GetPhoto reads it one
    /// second later. On mobile, a relative name like this one is placed under persistentDataPath,
    /// where GetPhoto looks.
    /// </summary>
    public void CameraClick()
    {
        CardManager.instance.screenShot_Panel.captureSound.Play();
        filename = "Screenshot";
        ScreenCapture.CaptureScreenshot(filename);
        CardManager.instance.screenShot_Panel.captureAnimation.Play();
        Invoke("GetPhoto", 1f);
    }

    public Texture2D shareTexture;

    public void GetPhoto()
    {
        string tempFilePath = Application.persistentDataPath + "/" + filename;
        byte[] _bytes = File.ReadAllBytes(tempFilePath);
        Texture2D Tex2D;
        // LoadImage replaces this starting size with the image's own dimensions.
        Tex2D = new Texture2D(73, 73);

        Tex2D.LoadImage(_bytes);
        CardManager.instance.screenShot_Panel.texture = Tex2D;
        CardManager.instance.screenShot_Panel.screenshot.texture = Tex2D;
        CardManager.instance.screenShot_Panel.Open();
    }

    /// <summary>
    /// Shares an invite text that carries the table id and a store link, with shareTexture
    /// attached.
    /// </summary>
    public void InviteFriendsClick()
    {
        SoundManager.instance.buttonSound.Play();
        SPShareUtility.ShareMedia(
        "Khaal",
        "Come and Play with Me \nInvite Room Name : " + UserProfile.Instance.tableId + "\nhttps://play.google.com/store/apps/details?id=com.bellenor.khaal4card.cardgame",
        shareTexture);
    }
}
