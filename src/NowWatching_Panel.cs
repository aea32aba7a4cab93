/*
 * An empty component that CardManager keeps as a hidden popup panel.
 */
using UnityEngine;

public class NowWatching_Panel : MonoBehaviour
{
}
