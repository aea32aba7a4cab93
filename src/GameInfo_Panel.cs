/*
 * Holds the game-info scroll area, which EnableScrollRect switches on.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInfo_Panel : MonoBehaviour
{
    public ScrollRect scrollRect;

    public void EnableScrollRect()
    {
        scrollRect.enabled = true;
    }
}
