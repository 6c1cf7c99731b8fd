/*
 * Drives a customer-service tips panel. Awake records this component as the shared instance and
 * finds its children by name. It wires the service and hide buttons to OnBtnClick, which opens or
 * closes the tips through ShowTips.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomerService : MonoBehaviour
{
    Button btnCustomerService;

    Button btnHideCS;

    GameObject goTips_CS;

    public GameObject imgHealthyAds;

    public GameObject meunMain;
    public GameObject BtnPlay;
    public GameObject BtnSetting;

    private static CustomerService instance;

    public static CustomerService Instance_
    {
        get
        {
            if (instance == null)
            {
                instance = new CustomerService();
            }
            return CustomerService.instance;
        }
    }

    void Awake()
    {
        instance = this;

        // Transform.Find looks for an exact child name and returns null when none exists, so the
        // GetComponent call after it would throw.
        btnCustomerService = transform.Find("btnCustomerService").GetComponent<Button>();
        btnCustomerService.onClick.AddListener(() => { OnBtnClick(btnCustomerService.gameObject); });

        btnHideCS = transform.Find("btnHide").GetComponent<Button>();
        btnHideCS.onClick.AddListener(() => { OnBtnClick(btnHideCS.gameObject); });

        goTips_CS = transform.Find("Tips").gameObject;

        // This replaces any Inspector value of imgHealthyAds with the child found here.
        imgHealthyAds = transform.Find("imgHealthyAds").gameObject;
    }

    void OnBtnClick(GameObject go)
    {
        if (btnCustomerService.gameObject == go)
        {
            ShowTips(true);
        }
        else if (btnHideCS.gameObject == go)
        {
            ShowTips(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The tips and the hide button are set directly, but Play and Setting are flipped from their
    /// current state. They stay opposite to the tips only while each show is followed by one hide.
    /// </summary>
    void ShowTips(bool isShow)
    {
        goTips_CS.SetActive(isShow);
        btnHideCS.gameObject.SetActive(isShow);
        BtnPlay.SetActive(!BtnPlay.activeSelf);
        BtnSetting.SetActive(!BtnSetting.activeSelf);
    }

    public void ShowImgHealth()
    {
        // Each call flips the current visibility instead of setting a fixed state.
        imgHealthyAds.SetActive(!imgHealthyAds.activeSelf);
    }
}
