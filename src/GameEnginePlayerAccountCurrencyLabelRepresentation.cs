/*
 * Fills a UI amount label and currency icon, using PlayerAccount's currency configuration or an
 * in-app product lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameEnginePlayerAccountCurrencyLabelRepresentation : MonoBehaviour
{
	public Text labelValue;
	public Image imageCurrency;
	public bool showStack;



	/// <summary>
	/// Hides the icon when the code has no configuration; with showStack it uses spriteStack only
	/// if one is assigned, otherwise the normal sprite.
	/// </summary>
	public void SetVirtualCurrency (string currencyCode, int amount)
	{
		if (imageCurrency != null) {

			GameEnginePlayerAccountCurrencyConfiguration currencyConfiguration = GameEngineSingleton<PlayerAccount>.Instance.GetCurrencyConfiguration (currencyCode);

			if (currencyConfiguration == null) {
				
				imageCurrency.gameObject.SetActive (false);

			} else {
				
				imageCurrency.gameObject.SetActive (true);

				if (showStack && currencyConfiguration.spriteStack) {

					imageCurrency.sprite = currencyConfiguration.spriteStack;

				} else {

					imageCurrency.sprite = currencyConfiguration.sprite; 
				}
			}
		}

		// N0 formats with group separators and no decimals, so 12345 becomes "12,345" under an
		// en-US culture.
		labelValue.text = amount.ToString ("N0");
	} // setVirtualCurrency



	public void SetVirtualCurrency (GameEngineStoreItemPrices virtualPrices)
	{
		SetVirtualCurrency (virtualPrices.purchaseCurrencyID, virtualPrices.purchasePrice);
	} // setVirtualCurrency

	/// <summary>
	/// Each matching currency calls the single-currency overload, which overwrites the same label
	/// and icon, so the last match in configuration order is what remains.
	/// </summary>
	public void SetVirtualCurrency (Dictionary<string, uint> bundledCurrencies)
	{
		GameEnginePlayerAccountCurrencyConfiguration[] configuration = GameEngineSingleton<PlayerAccount>.Instance.currencyConfiguration;

		foreach (GameEnginePlayerAccountCurrencyConfiguration currencyConfiguration in configuration) {

			if (bundledCurrencies.ContainsKey (currencyConfiguration.shortName)) {
				
				SetVirtualCurrency (currencyConfiguration.shortName, (int) bundledCurrencies[currencyConfiguration.shortName]);
			}
		} // foreach
	} // setVirtualCurrency



	/// <summary>
	/// Writes a fixed text, replaced by a second fixed text when the product is found;
	/// formattedPrice only reaches the log, and the icon is always hidden.
	/// </summary>
	public void SetRealCurrencyForInApp (string inAppProduct)
	{
		labelValue.text = "马上就买";

		GameEngineInAppPurchaseProduct productByIdentifier = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier (inAppProduct);

		if (productByIdentifier != null) {

			labelValue.text = "免费";
			Debug.Log ("productByIdentifier.formattedPrice:=>" + productByIdentifier.formattedPrice);
		}

		imageCurrency.gameObject.SetActive (false);
	} // setRealCurrencyForInApp
} // GameEnginePlayerAccountCurrencyLabelRepresentation
