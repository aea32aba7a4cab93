/*
 * Holds the screenshot popup's parts; Program prints the screenshot texture's size.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenShot_Panel : MonoBehaviour
{
    public AudioSource captureSound;
    public Animation captureAnimation;
    public Texture2D texture;
    public RawImage screenshot;
}
