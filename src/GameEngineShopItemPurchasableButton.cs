/*
 * Holds the parts of one shop button: the hint and price labels, plus the Image and CanvasGroup
 * that Awake finds on the same object; other scripts dim the button through the CanvasGroup alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineShopItemPurchasableButton : MonoBehaviour
{    
    public Text						labelHint;
    public GameEnginePlayerAccountCurrencyLabelRepresentation		price;

    [HideInInspector]
    public CanvasGroup              canvasGroup;
    [HideInInspector]
    public Image                    image;

    public void Awake()
    {
        image = GetComponent<Image>();
        canvasGroup = GetComponent<CanvasGroup>();
    }
}
