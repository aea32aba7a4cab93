/*
 * Lets the local player pick one card to throw away. Open fills the card images from the seat's
 * card numbers or, in AI mode, from the AI player's user card list. ThrowCard removes the chosen
 * index from the hand and its points and marks the seat as ShowGame. Outside AI mode it raises
 * Photon event 5, and when opened from ShowClick it also completes the show.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThrowCard_Panel : MonoBehaviour
{
    public User_Panel user_Panel;
    public RawImage[] cardImage;
    public RectTransform rectTransform;
    /// <summary>
    /// Set by Table_Panel.ShowClick before Open and cleared once the show path runs.
    /// </summary>
    public bool isShowClicked;

    public void Open()
    {
        if (!CardManager.instance.aI_Player.aiPlayerMode)
        {
            for (int i = 0; i < cardImage.Length; i++)
            {
                // Each image needs a matching entry in userCardNo, whose values index
                // cardTextures.
                cardImage[i].texture = CardManager.instance.cardTextures[user_Panel.userCardNo[i]];
            }
        }
        else
        {
            // AI mode fills exactly four images.
            cardImage[0].texture = CardManager.instance.aI_Player.card_User_List[0];
            cardImage[1].texture = CardManager.instance.aI_Player.card_User_List[1];
            cardImage[2].texture = CardManager.instance.aI_Player.card_User_List[2];
            cardImage[3].texture = CardManager.instance.aI_Player.card_User_List[3];
        }
        GetComponent<Animation>().Play("Open");
    }

    /// <summary>
    /// temp is the chosen card index; with cards a, b, c, d, temp = 2 leaves a, b, d in both
    /// userCardNo and userPoints.
    /// </summary>
    public void ThrowCard(int temp)
    {
        user_Panel.userCardNo.RemoveAt(temp);
        user_Panel.userPoints.RemoveAt(temp);
        GetComponent<Animation>().Play("Close");
        if (!CardManager.instance.aI_Player.aiPlayerMode)
        {
            if (isShowClicked)
            {
                isShowClicked = false;
                user_Panel.status = User_Panel.statusClicked.ShowGame;
                byte evCode = 5;
                // Content is the seat index, the thrown index and a flag that is 1 for show; it
                // goes to all clients, the sender included, while the plain throw below goes to
                // the others only.
                object[] content = new object[] { CardManager.instance.currentUser, temp, 1 };
                bool reliable = true;
                RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
                PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
                user_Panel.SeeCardsPhoton();
                user_Panel.ChaalAfterThrowCard_ShowGame();
                CardManager.instance.table_Panel.userTurnAnimation.Play("TurnClose");
            }
            else
            {
                byte evCode = 5;
                object[] content = new object[] { CardManager.instance.currentUser, temp, 0 };
                bool reliable = true;
                RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
                PhotonNetwork.RaiseEvent(evCode, content, reliable, raiseEventOptions);
                user_Panel.status = User_Panel.statusClicked.ShowGame;
                user_Panel.SeeCardsPhoton();
            }
        }
        else
        {
            if (isShowClicked)
            {
                // Trims the AI card list at the same index, so it stays aligned with the hand.
                CardManager.instance.aI_Player.card_User_List.RemoveAt(temp);
                user_Panel.status = User_Panel.statusClicked.ShowGame;
                user_Panel.SeeCardsPhoton();
                CardManager.instance.table_Panel.userTurnAnimation.Play("TurnClose");
                user_Panel.ChaalAfterThrowCard_ShowGame();
                CardManager.instance.ShowTable();
                isShowClicked = false;
            }
            else
            {
                CardManager.instance.aI_Player.card_User_List.RemoveAt(temp);
                user_Panel.status = User_Panel.statusClicked.ShowGame;
                user_Panel.SeeCardsPhoton();
            }
        }
    }
}
