/*
 * Keeps the cash and coins text fields and a reward popup. AddCash reads the shown cash as an
 * integer and writes it back 1000 higher. test asks the popup to add a 1000-unit currency node.
 */
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class CashAndCoins : MonoBehaviour
{
    public Text CashObjText;
    public Text CoinsObjText;
    StoreItem storeItem;
    public GameEngineRewardPopup gameEngineMenuManager;
    public PlayerAccountProfile userProfile;

    void Awake()
    {
        userProfile = new PlayerAccountProfile(true);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void test()
    {
        gameEngineMenuManager.AddCurrencyNode(gameEngineMenuManager.imageCash, 1000u, "CA");
    }

    public void AddCash()
    {
        // int.Parse throws if the text is not a plain integer, for example "1,000".
        int CashObjNum = int.Parse(CashObjText.text.ToString());
        int add = 1000;
        CashObjText.text = (CashObjNum + add).ToString();
    }

    public void AddCoins()
    {

    }

}
