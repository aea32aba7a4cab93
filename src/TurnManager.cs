using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Whose turn it is (PlayerCore.playerTurn), the turn's timer, and the local player's action bar.
/// A local player who lets the timer run out is marked TimeOut and packs.
/// </summary>
public class TurnManager : MonoBehaviour
{
    public User_Panel turnUser;
    public float timeLeft;

    /// <summary>Online every client begins the turn on event 1; against the computer it begins here.</summary>
    public void StartTurnGame(int index)
    {
        if (CardManager.instance.aI_Player.aiPlayerMode)
        {
            BeginTurn(index);
            return;
        }
        PhotonNetwork.RaiseEvent(1, new object[] { index }, true, new RaiseEventOptions { Receivers = ReceiverGroup.All });
    }

    public void BeginTurn(int index)
    {
        CardManager manager = CardManager.instance;
        Table_Panel table = manager.table_Panel;
        EndTurn();
        PlayerCore.playerTurn = index;
        turnUser = manager.currentUsers[index];
        timeLeft = table.chaalTimer;
        turnUser.borderCicle.enabled = true;
        turnUser.timerFillAmount.enabled = true;
        turnUser.timerFillAmount.fillAmount = 1f;
        if (turnUser == manager.aI_Player.ai_Panel && manager.aI_Player.aiPlayerMode)
        {
            manager.aI_Player.Invoke("PlayTurn", 1f);
        }
        else if (turnUser.IsLocal())
        {
            table.userTurnAnimation.Play("TurnOpen");
            table.bootMoneyText.text = turnUser.bootAmount.ToString("#,#");
            table.blindImage.texture = table.blindTextures[turnUser.isSeenCards ? 1 : 0];
            table.plusButton.interactable = table.currentBetPlus < Table_Panel.maxBetPlus;
            table.minusButton.interactable = false;
            table.isPlusClicked = false;
            table.chaalButton.interactable = turnUser.totalMoney >= turnUser.bootAmount;
            turnUser.Sideshow();
        }
    }

    /// <summary>The next player after index who is neither packed nor stood up.</summary>
    public int NextTurn(int index)
    {
        var users = CardManager.instance.currentUsers;
        for (int i = 1; i <= users.Count; i++)
        {
            int next = ((index + i) % users.Count + users.Count) % users.Count;
            if (users[next].status != User_Panel.statusClicked.Packed && users[next].status != User_Panel.statusClicked.StandUp)
            {
                return next;
            }
        }
        return index;
    }

    public void EndTurn()
    {
        if (turnUser)
        {
            turnUser.OpponentStopAnimation();
        }
        turnUser = null;
        PlayerCore.playerTurn = -1;
    }

    /// <summary>The turn holder has left: the turn goes to the next active player.</summary>
    public void ResetTurn()
    {
        StartTurnGame(NextTurn(PlayerCore.playerTurn - 1));
    }

    void Update()
    {
        if (!turnUser)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        turnUser.timerFillAmount.fillAmount = timeLeft / CardManager.instance.table_Panel.chaalTimer;
        if (timeLeft <= 0f)
        {
            bool local = turnUser.IsLocal();
            EndTurn();
            if (local)
            {
                PhotonNetwork.player.SetCustomProperties(new Hashtable { { "TimeOut", 1 } });
                CardManager.instance.table_Panel.PackPhotonClick();
            }
        }
    }
}
