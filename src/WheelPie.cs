/*
 * Switches the pie image between its starting color and a set premium color.
 */
using UnityEngine;
using UnityEngine.UI;

public class WheelPie : MonoBehaviour
{
    public Image imageKnob;
    public Text labelValue;
    public Image imageType;
    public Image imagePie;

    private Color originalColor;

    public Color premiumColor;

    private void Awake()
    {
        // Set in Awake, so SetOriginalColor restores the color the image had on wake.
        originalColor = imagePie.color;
    }

    public void SetOriginalColor()
    {
        imagePie.color = originalColor;
    }

    public void SetPremiumColor()
    {
        imagePie.color = premiumColor;
    }
}
