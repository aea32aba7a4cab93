/*
 * Alert popup whose OpenAlert sets the title and message before showing it; its button handlers
 * close it, load the Login scene, leave the Photon room or quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UtilityMessagePanel : MonoBehaviour
{
    public Text titleText;
    public Text messageText;
    
    public void OpenAlert(string title, string alertMessage)
    {
        titleText.text = title.ToString();
        messageText.text = alertMessage.ToString();
        MyExtension.Open(this);
    }

    public void CloseClick()
    {
        SoundManager.instance.buttonSound.Play();
        MyExtension.Close(this);
    }

    public void OpenConnectClick()
    {
        // Closes the panel without the button sound that CloseClick plays.
        MyExtension.Close(this);
    }

    public void HomeClick()
    {
        SoundManager.instance.buttonSound.Play();
        SceneManager.LoadScene("Login");
    }

    public void LeaveRoomClick()
    {
        SoundManager.instance.buttonSound.Play();
        PhotonNetwork.LeaveRoom(false);
    }

    public void ExitClick()
    {
        Application.Quit();
    }
}
