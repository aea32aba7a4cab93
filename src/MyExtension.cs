using UnityEngine;

/// <summary>Shows and hides a panel's object.</summary>
public static class MyExtension
{
    public static void Open(this MonoBehaviour panel)
    {
        panel.gameObject.SetActive(true);
    }

    public static void Close(this MonoBehaviour panel)
    {
        panel.gameObject.SetActive(false);
    }
}
