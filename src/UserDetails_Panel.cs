/*
 * Fills a player details popup from the linked User_Panel: ShowDetails looks up the player's
 * win/loss amount by userId, in CardManager's room users when AI player mode is on and otherwise
 * in Photon's player list, then writes a WIN or LOSS line and copies the name, balance, picture
 * and hands won from the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserDetails_Panel : MonoBehaviour
{
    public RawImage profilePic;
    public Text userNameText;
    public Text handsWonText;
    public Text lostMoneyText;
    public Text totalMoneyText;

    public User_Panel user_Panel;
    /// <summary>
    /// The shown player's win/loss; zero when the userId has no match.
    /// </summary>
    int tempTotalMoney;
    
    public void ShowDetails()
    {
        // Reset on every call so an amount from an earlier player never carries over; if several
        // entries share the userId, the loop keeps the last match.
        tempTotalMoney = 0;
        if (CardManager.instance.aI_Player.aiPlayerMode)
        {
            for (int i = 0; i < CardManager.instance.roomUsers.Count; i++)
            {
                if (CardManager.instance.roomUsers[i].userId.Equals(user_Panel.userId))
                {
                    tempTotalMoney = CardManager.instance.roomUsers[i].win_lostMoney;
                }
            }
        }
        else
        {            
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                if (PhotonNetwork.playerList[i].UserId.Equals(user_Panel.userId))
                {
                    // The custom property is unboxed straight to int, so it must have been stored
                    // as an int.
                    tempTotalMoney = (int)PhotonNetwork.playerList[i].CustomProperties["WinlostMoney"];
                }
            }
        }

        if(tempTotalMoney <= 0)
        {
            // Zero is printed with plain ToString because the "#,#" format renders 0 as an empty
            // string.
            if (tempTotalMoney.Equals(0))
            {
                lostMoneyText.text = "LOSS : ₹ " + tempTotalMoney.ToString();
            }
            else
            {
                // Negated so a loss reads as a positive figure, e.g. -1500 becomes "LOSS : ₹
                // 1,500".
                lostMoneyText.text = "LOSS : ₹ " + (-tempTotalMoney).ToString("#,#");
            }
               
        }

        else
        {
            lostMoneyText.text = "WIN : ₹ " + tempTotalMoney.ToString("#,#");
        }

        userNameText.text = user_Panel.userName;
        totalMoneyText.text = "₹ " + user_Panel.totalMoney.ToString("#,0");
        profilePic.texture = user_Panel.profilePic.texture;
        handsWonText.text = "Hands Won : " + user_Panel.handsWon + "/" + user_Panel.handsPlay;
    }

    public void CloseClick()
    {
        SoundManager.instance.buttonSound.Play();
        MyExtension.Close(this);
    }
}
