using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// One seat at the table: the player's name, money, stake, status and cards, and the class of the
/// hand. user_Panels[4] is always the local player's seat.
/// </summary>
public class User_Panel : MonoBehaviour
{
    public enum statusClicked
    {
        NotReady,
        IsReady,
        IsBlind,
        ShowGame,
        Packed,
        StandUp,
    }

    [Header("Player")]
    public string userId;
    public string userLoginId;
    public string fbUSerID;
    public string profileURL;
    public string userName;
    public statusClicked status;

    [Header("Cards")]
    public List<int> userCardNo = new List<int>();
    public List<int> userPoints = new List<int>();
    public RawImage[] threeCards;
    public GameObject seenCardsObj;
    public GameObject dObj;

    [Header("Visuals")]
    public Animation winner;
    public Animation winnerEffects;
    public Animation username_Price;
    public RawImage crownWinner;
    public RawImage profilePic;
    public Image borderCicle;
    public Image timerFillAmount;
    public Text userNameTxt;
    public Text moneyText;
    public string animationClipNameforThrowCard;
    public string animationClipNameIfWinforTableCoin;

    [Header("Money")]
    public int bootAmount;
    public int totalMoney;
    public int win_lostMoney;
    public int initialTotalMoney;
    public int updatedRoundTotalMoney;
    public int handsWon;
    public int handsPlay;
    public bool isSeenCards;
    public bool isShowClicked;

    public bool IsLocal()
    {
        return userId == PhotonNetwork.player.UserId;
    }

    /// <summary>
    /// The class of the hand, its first three cards; higher is better: trail 6, pure sequence 5,
    /// sequence 4, colour 3, pair 2, high card 1. The Ace is high or low in a sequence.
    /// </summary>
    public int CalculatePoints()
    {
        int[] values = userPoints.Take(3).Select(point => point == 14 ? 1 : point).OrderBy(point => point).ToArray();
        int[] suits = userCardNo.Take(3).Select(card => (card - 1) / 13).ToArray();
        bool colour = suits.All(suit => suit == suits[0]);
        bool sequence = (values[1] == values[0] + 1 && values[2] == values[1] + 1) || (values[0] == 1 && values[1] == 12 && values[2] == 13);
        if (values[0] == values[2])
        {
            return 6;
        }
        if (sequence)
        {
            return colour ? 5 : 4;
        }
        if (colour)
        {
            return 3;
        }
        return values[0] == values[1] || values[1] == values[2] ? 2 : 1;
    }

    /// <summary>
    /// Orders the hand for CheckHigherCard: values high to low with the Ace as 14, a pair's two
    /// cards before the third. userCardNo keeps the hand's three cards in the same order.
    /// </summary>
    public void HighCard()
    {
        var hand = userCardNo.Take(3).Zip(userPoints, (card, point) => (card, point: point == 1 ? 14 : point)).ToList();
        hand = hand.OrderByDescending(c => hand.Count(other => other.point == c.point)).ThenByDescending(c => c.point).ToList();
        userCardNo = hand.Select(c => c.card).ToList();
        userPoints = hand.Select(c => c.point).ToList();
    }

    /// <summary>Pays amount into the pot.</summary>
    public void CollectBootMoney(int amount)
    {
        SetMoney(-amount);
        CardManager.instance.table_Panel.UpdateTableMoney(amount);
    }

    /// <summary>Takes a win, then the crown goes to the table's top winner.</summary>
    public void FinalTotalMoney(int amount)
    {
        SetMoney(amount);
        CardManager.instance.StartCoroutine("CrownWin");
    }

    void SetMoney(int change)
    {
        totalMoney += change;
        win_lostMoney += change;
        updatedRoundTotalMoney = totalMoney;
        moneyText.text = totalMoney.ToString("#,0");
        if (IsLocal())
        {
            PhotonNetwork.player.SetCustomProperties(new Hashtable { { "WinlostMoney", win_lostMoney } });
        }
    }

    /// <summary>A show's stake, paid by the player who calls it.</summary>
    public void ChaalAfterThrowCard_ShowGame()
    {
        CollectBootMoney(bootAmount);
        isShowClicked = true;
    }

    /// <summary>The player has seen: the stake becomes a seen player's, twice the table's boot.</summary>
    public void SeeCardsPhoton()
    {
        isSeenCards = true;
        bootAmount = CardManager.instance.table_Panel.bootAmount * 2;
        if (IsLocal())
        {
            ShowCards();
            seenCardsObj.SetActive(false);
            CardManager.instance.table_Panel.blindImage.texture = CardManager.instance.table_Panel.blindTextures[1];
            CardManager.instance.table_Panel.bootMoneyText.text = bootAmount.ToString("#,#");
        }
    }

    public void ShowCards()
    {
        for (int i = 0; i < threeCards.Length; i++)
        {
            threeCards[i].texture = CardManager.instance.cardTextures[userCardNo[i]];
            threeCards[i].enabled = true;
        }
    }

    public void ShowAICards()
    {
        ShowCards();
    }

    void HideCards()
    {
        foreach (RawImage card in threeCards)
        {
            card.enabled = false;
            card.texture = CardManager.instance.cardTextures[0];
        }
        seenCardsObj.SetActive(false);
    }

    /// <summary>Kept out of a round that started without this player.</summary>
    public void PackPlayer()
    {
        status = statusClicked.Packed;
    }

    /// <summary>The player folds; the last active player left wins.</summary>
    public void PackPhotonPlayer()
    {
        status = statusClicked.Packed;
        HideCards();
        if (CardManager.instance.currentUsers.IndexOf(this) == PlayerCore.playerTurn)
        {
            PlayerCore.instance.turnManager.EndTurn();
        }
        if (CardManager.instance.CheckActiveUsers() == 1)
        {
            CardManager.instance.WinningPlayer();
        }
    }

    /// <summary>The show button for this player's turn: a full show between two, a side show among more.</summary>
    public void Sideshow()
    {
        Table_Panel table = CardManager.instance.table_Panel;
        table.showImage.texture = table.showTextures[CardManager.instance.CheckActiveUsers() == 2 ? 1 : 0];
        table.showButton.interactable = totalMoney >= bootAmount;
    }

    public void ResetVariables()
    {
        userCardNo.Clear();
        userPoints.Clear();
        isSeenCards = false;
        isShowClicked = false;
        bootAmount = CardManager.instance.table_Panel.bootAmount;
    }

    public void ResetAll()
    {
        ResetVariables();
        status = statusClicked.NotReady;
        HideCards();
        winner.GetComponent<RawImage>().enabled = false;
        winnerEffects.GetComponent<RawImage>().enabled = false;
        OpponentStopAnimation();
    }

    public void OpponentStopAnimation()
    {
        borderCicle.enabled = false;
        timerFillAmount.enabled = false;
    }

    public void JoinPlayerRoom()
    {
        PhotonPlayer player = PhotonNetwork.playerList.First(p => p.UserId == userId);
        userName = player.NickName;
        Join(IsLocal() ? UserProfile.Instance.totalMoney : (int)player.CustomProperties["TotalMoney"]);
        if (CardManager.instance.table_Panel.currentMode != Table_Panel.gameMode.Init)
        {
            PackPlayer();
        }
    }

    public void JoinAIRoom()
    {
        Join(UserProfile.Instance.totalMoney);
    }

    void Join(int money)
    {
        gameObject.SetActive(true);
        userNameTxt.text = userName;
        totalMoney = initialTotalMoney = updatedRoundTotalMoney = money;
        moneyText.text = totalMoney.ToString("#,0");
        win_lostMoney = handsWon = handsPlay = 0;
        bootAmount = CardManager.instance.table_Panel.bootAmount;
        status = statusClicked.NotReady;
    }

    public void StandUpforOtherPlayers()
    {
        HideCards();
    }

    public void TimeOutPlayerAfterNewGameBegins()
    {
        status = statusClicked.StandUp;
        StandUpforOtherPlayers();
    }

    public void LeftRoomPlayer()
    {
        DeactivatePanels();
    }

    /// <summary>The seat is emptied and hidden.</summary>
    public void DeactivatePanels()
    {
        ResetAll();
        crownWinner.enabled = false;
        userId = string.Empty;
        gameObject.SetActive(false);
    }

    /// <summary>The panel's picture button: shows this player's details.</summary>
    public void ProfileClick()
    {
        SoundManager.instance.buttonSound.Play();
        CardManager.instance.userDetails_Panel.user_Panel = this;
        CardManager.instance.userDetails_Panel.ShowDetails();
        CardManager.instance.userDetails_Panel.Open();
    }
}
