/*
 * Shows a debug interstitial: Awake remembers the current UI selection, mutes audio, tells
 * GameEngineAds one is showing, and blocks interaction on the current menu's CanvasGroup while
 * recording its previous state. OnClick reverses this, restoring selection, interactivity and full
 * volume, reports hide and shown to GameEngineAds, then destroys itself.
 */
using UnityEngine;

public class GameEngineInterstitialCanvas : MonoBehaviour
{
    private GameObject			lastSelectedGameObject = null;

    /// <summary>
    /// Only updated when the current menu has a CanvasGroup; otherwise OnClick has nothing to
    /// restore.
    /// </summary>
    private bool				wasInteractable = false;

    public void					Awake()
    {
        lastSelectedGameObject = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;

        Debug.Log("GameEngineInterstitialCanvas: Show debug interstitial");
        AudioListener.volume = 0.0f;
        GameEngineSingleton<GameEngineAds>.Instance.WillShowInterstitial();
        if (GameEngineMenuManager.menuManager != null && GameEngineMenuManager.menuManager.CurrentMenu != null && GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>() != null)
        {
            wasInteractable = GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable;
            GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable = false;
        }
    }

    public void					OnClick()
    {
        GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = lastSelectedGameObject;

        if (GameEngineMenuManager.menuManager != null && GameEngineMenuManager.menuManager.CurrentMenu != null && GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>() != null)
        {
            GameEngineMenuManager.menuManager.CurrentMenu.GetComponent<CanvasGroup>().interactable = wasInteractable;
        }
        AudioListener.volume = 1.0f;
        GameEngineSingleton<GameEngineAds>.Instance.WillHideInterstitial();
        GameEngineSingleton<GameEngineAds>.Instance.DidShowInterstitial();
        Destroy(gameObject);
    }
}
