using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The computer player who sits with a player alone in the room: deals the computer game's cards
/// and plays its turns, a blind on its first two moves and then a show.
/// </summary>
public class AI_Player : MonoBehaviour
{
    public bool aiPlayerMode;
    public bool noPlayersInRoom;
    public string[] currentSeats = new string[5];
    public int seatNo;
    public string user_Id;
    public string userName;
    public User_Panel ai_Panel;
    /// <summary>The local player's four card textures, for ThrowCard_Panel.</summary>
    public List<Texture> card_User_List = new List<Texture>();
    public int counter;
    public Constants.Action_Type action_Type;
    public int amount;

    public void DistributeCards()
    {
        CardManager manager = CardManager.instance;
        for (int i = 0; i < manager.currentUsers.Count; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var no = Random.Range(0, manager.cardNo.Count);
                manager.currentUsers[i].userCardNo.Add(manager.cardNo[no]);
                manager.checkNumber_Points(manager.cardNo[no], i);
                manager.cardNo.RemoveAt(no);
            }
        }
        card_User_List = manager.currentUsers[manager.currentUser].userCardNo.Select(card => manager.cardTextures[card]).ToList();
    }

    /// <summary>The computer player keeps three cards.</summary>
    public void RemoveFourthCard()
    {
        ai_Panel.userCardNo.RemoveAt(3);
        ai_Panel.userPoints.RemoveAt(3);
    }

    /// <summary>Posts this player's action_Type and amount to the table's web service.</summary>
    public void SendTableApi()
    {
        CardManager.instance.action_Type = action_Type;
        CardManager.instance.amount = amount;
        CardManager.instance.StartCoroutine("SendInactiveUserBootAmountAction", user_Id);
    }

    /// <summary>
    /// The computer's move, a second after its turn begins: a blind on its first two moves; on
    /// the third, or when it cannot cover its stake, a show.
    /// </summary>
    void PlayTurn()
    {
        CardManager manager = CardManager.instance;
        int index = manager.currentUsers.IndexOf(ai_Panel);
        counter++;
        amount = ai_Panel.bootAmount;
        if (counter <= 2 && ai_Panel.totalMoney >= amount)
        {
            ai_Panel.CollectBootMoney(amount);
            action_Type = Constants.Action_Type.blind;
            SendTableApi();
            PlayerCore.instance.turnManager.BeginTurn(PlayerCore.instance.turnManager.NextTurn(index));
        }
        else
        {
            action_Type = Constants.Action_Type.show;
            SendTableApi();
            ai_Panel.ChaalAfterThrowCard_ShowGame();
            manager.ShowTable();
        }
    }
}
