/*
 * An empty component marking the settings popup, which is opened and closed.
 */
using UnityEngine;

public class Setting_Panel : MonoBehaviour
{
}
