/*
 * Canvas shown for a rewarded interstitial: while it exists, audio is muted and the current menu
 * cannot be used. Awake notifies the ad system and saves the selection and menu interactivity;
 * completing or aborting reports the result, tells the ad system it is hiding, restores audio,
 * selection and menu, and destroys the canvas. Under autoplay, Update presses one of the two
 * buttons at random.
 */
using TMPro;
using UnityEngine;

public class GameEngineRewardedCanvas : MonoBehaviour
{
    private GameObject lastSelectedGameObject;
    private bool wasInteractable;

    public void Awake()
    {
        // The selection and the menu's interactivity are saved so both can be restored on exit.
        lastSelectedGameObject = GameEngineInput.Instance.selectedGameObject;

        Debug.Log("GameEngineInterstitialCanvas: Show debug rewarded interstitial");
        AudioListener.volume = 0;

        GameEngineAds.Instance.WillShowInterstitial();

        wasInteractable = GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable;
        GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable = false;
    }

    public void Update()
    {
        if (Autoplay.Instance.isAutoplayActive)
        {
            // Each autoplay frame completes with 5% chance, otherwise aborts with 5% of the
            // remaining 95%, about 4.75%.
            if (Random.Range(0, 100) < 5)
            {
                OnClickComplete();
            }
            else if (Random.Range(0, 100) < 5)
            {
                OnClickAbort();
            }
        }
    }

    public void OnClickComplete()
    {
        GameEngineInput.Instance.selectedGameObject = lastSelectedGameObject;

        if (GameEngineMenuManager.menuManager != null && GameEngineMenuManager.menuManager.CurrentMenu != null && GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>() != null)
        {
            // Completion re-enables the menu outright, whereas abort restores the state saved in
            // Awake.
            GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable = true;
        }

        AudioListener.volume = 1;
        GameEngineAds.Instance.RewardedInterstitialComplete(true);
        GameEngineAds.Instance.WillHideInterstitial();

        Destroy(gameObject);
    }

    public void OnClickAbort()
    {
        AudioListener.volume = 1;
        GameEngineAds.Instance.RewardedInterstitialComplete(false);
        GameEngineAds.Instance.WillHideInterstitial();

        // Destroy takes effect at the end of the frame, so the restoring lines after it still run.
        Destroy(gameObject);

        GameEngineInput.Instance.selectedGameObject = lastSelectedGameObject;
        if (GameEngineMenuManager.menuManager != null && GameEngineMenuManager.menuManager.CurrentMenu != null && GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>() != null)
        {
            GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable = wasInteractable;
        }
    }
}
