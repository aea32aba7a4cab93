// Stand-in for the share plug-in: there is no device to share to, so it keeps and logs the last share.
using UnityEngine;

public static class SPShareUtility
{
    public static string lastTitle, lastMessage;
    public static Texture2D lastTexture;

    public static void ShareMedia(string title, string message, Texture2D texture)
    {
        lastTitle = title;
        lastMessage = message;
        lastTexture = texture;
        Debug.Log("Shared: " + title + " - " + message);
    }
}
