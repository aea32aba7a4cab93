/*
 * Holds the back popup's switch-table button, printed as on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackTable_Panel : MonoBehaviour
{
    public Button switchTableBT;
}
