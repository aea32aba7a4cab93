/*
 * Redraws a loading label every frame, followed by a cycling run of dots.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallLoading_Panel : Singleton<SmallLoading_Panel>
{
    public string loadingString;
    public Text loadingText;

    void Update()
    {
        loadingText.text = loadingString + GetConnectingDots();
    }

    string GetConnectingDots()
    {
        string dots = " ";
        // Dot count is floor(t*3 mod 4), so 0 to 3; for example t = 1.0 gives 3.
        for (int i = 0; i < Mathf.FloorToInt(Time.timeSinceLevelLoad * 3f % 4); i++)
        {
            dots += ".";
        }
        return dots;
    }
}
