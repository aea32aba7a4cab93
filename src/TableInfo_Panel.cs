/*
 * Fills the table info labels once on start from the table panel's boot, pot limit and blind
 * count, and closes with a click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableInfo_Panel : MonoBehaviour
{
    public Text bootValueText, maxBlindText, chaalLimitText, potLimitText, commissionText;
    void Start()
    {
        bootValueText.text = "₹ " + CardManager.instance.table_Panel.bootAmount.ToString("#,#");
        maxBlindText.text = Table_Panel.no_of_Blinds.ToString("#,#");
        chaalLimitText.text = "₹ " + CalculateMaxBetValue(CardManager.instance.table_Panel.bootAmount).ToString("#,#");
        potLimitText.text = "₹ " + CardManager.instance.table_Panel.potLimit.ToString("#,#");
        commissionText.text = "Winner has to pay " + UserProfile.Instance.appCommission + "% Commision !";
    }
    /// <summary>
    /// Doubles the boot once per blind; with two blinds a boot of 50 goes 50, 100, 200.
    /// </summary>
    float CalculateMaxBetValue(float bootAmount)
    {
        float maxBootAmount = bootAmount;
        for (int i = 0; i < Table_Panel.no_of_Blinds; i++)
        {
            maxBootAmount += maxBootAmount;
        }
        return maxBootAmount;
    }
    public void CloseClick()
    {
        SoundManager.instance.buttonSound.Play();
        this.Close();
    }
}
