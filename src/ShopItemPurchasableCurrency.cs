/*
 * A currency pack entry that shows base, free and total coin amounts from the custom store data.
 * It also shows a stack image for the bundled currency. The labels are filled only when all three
 * keys are present, and the image stays hidden unless the player account finds a configuration for
 * the bundled currencies.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemPurchasableCurrency : ShopItemPurchasable
{
    [Header("Currency")]
    public Text labelBaseCoins;
    public Text labelFree;
    public Text labelTotalCoins;
    public Image imageCurrencyStack;

    public override void SetStoreItem(GameEngineStoreItem storeItem_)
    {
        base.SetStoreItem(storeItem_);

        if(storeItem.itemDefinition.itemCustomStoreData != null && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("Base")
            && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("Total")
            && storeItem.itemDefinition.itemCustomStoreData.ContainsKey("Free"))
        {
            // Base and Total are parsed as ints and formatted with group separators ("N0"), so
            // 12500 becomes "12,500" in an English culture; Free is shown as stored.
            labelBaseCoins.text = int.Parse((string)storeItem.itemDefinition.itemCustomStoreData["Base"]).ToString("N0");
            labelFree.text = storeItem.itemDefinition.itemCustomStoreData["Free"].ToString();
            labelTotalCoins.text = int.Parse((string)storeItem.itemDefinition.itemCustomStoreData["Total"]).ToString("N0");
            Debug.Log("itemCustomStoreData:" + storeItem.itemDefinition.itemCustomStoreData["Total"]);
        }

        if(imageCurrencyStack != null)
        {
            // The image is hidden first so that it stays off when no configuration matches.
            imageCurrencyStack.gameObject.SetActive(false);

            GameEnginePlayerAccountCurrencyConfiguration currencyConfiguration = null;

            currencyConfiguration = GameEngineSingleton<PlayerAccount>.Instance.GetCurrencyConfiguration(storeItem.itemDefinition.bundledVirtualCurrencies);

            if(currencyConfiguration != null)
            {
                imageCurrencyStack.gameObject.SetActive(true);
                imageCurrencyStack.sprite = currencyConfiguration.spriteStack;
            }
        }
    }
}
