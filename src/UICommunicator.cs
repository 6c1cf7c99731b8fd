/*
 * Turns incoming string messages into menu header actions. The first started instance survives
 * scene loads and later copies destroy themselves. Start and each Update look for a MenuShop
 * object to cache its MenuHeader child.
 */
using UnityEngine;

public class UICommunicator : MonoSingleton<UICommunicator>
{
    public static new UICommunicator Instance;
    [SerializeField] GameObject menuHeaderObj;

    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        if (GameObject.Find("MenuShop"))
        {
            if (!menuHeaderObj)
            {
                menuHeaderObj = GameObject.Find("MenuShop").transform.Find("MenuHeader").gameObject;
            }
        }
    }

    void Update()
    {
        if (GameObject.Find("MenuShop"))
        {
            if (!menuHeaderObj)
            {
                menuHeaderObj = GameObject.Find("MenuShop").transform.Find("MenuHeader").gameObject;
            }
        }
    }

    public void GetAD(string Str)
    {
        Debug.Log(" Str  :  " + Str);
        // Values other than these two cases do nothing. The header must already be cached, or
        // GetComponent fails.
        switch (Str)
        {
            case "123":
                menuHeaderObj.GetComponent<MenuHeader>().MyAddCash();
                break;
            case "456":
                menuHeaderObj.GetComponent<MenuHeader>().MyAddCoins();
                break;
        }
    }
}
