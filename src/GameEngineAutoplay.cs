/*
 * Debug-only autoplay switch for a generic singleton, used to decide whether menus count as
 * interactable. Awake turns autoplay off and sets canAutoplayBeEnabled from GameProfile's
 * isDebugBuild flag. EnableAutoplay turns autoplay on only in debug builds. While autoplay is off,
 * IsMenuInteractable returns the caller's default; while it is on, the menu must be open and
 * interactable with no spinner showing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// should be a prefab inside the resources folder with a derived GameEngineAutoplay class
/// </summary>
[Prefab("GameEngineAutoplay")]
public class GameEngineAutoplay<T> : GameEngineSingleton<T> where T : GameEngineSingleton<T> {
    public bool isAutoplayActive;
    public bool canAutoplayBeEnabled;
    public bool showIsMenuInteractableDebugLog;

    public bool allowLeaveGame = true;

    #region Init
    public void Awake() {
        isAutoplayActive = false;
        if(GameEngineSingleton<GameProfile>.Instance.isDebugBuild == false) {
            canAutoplayBeEnabled = false;
            return;
        }
        canAutoplayBeEnabled = true;
    }
    #endregion

    #region General
    /// <summary>
    /// Reads the debug flag again rather than canAutoplayBeEnabled, and returns whether autoplay
    /// was switched on.
    /// </summary>
    public bool EnableAutoplay() {
        if(GameEngineSingleton<GameProfile>.Instance.isDebugBuild == false) {
            return false;
        }
        isAutoplayActive = true;
        return true;
    }
    #endregion

    #region Button
    /// <summary>
    /// With autoplay off the menu is not inspected at all, so even a null menu yields
    /// allowedIfAutoplayDisabled.
    /// </summary>
    public bool IsMenuInteractable(GameEngineMenu menu, bool allowedIfAutoplayDisabled = true) {
        if(isAutoplayActive == false) {
            return allowedIfAutoplayDisabled;
        }
        if (showIsMenuInteractableDebugLog && menu != null) {
            // NotificationIsShown appears only in this log and is not one of the checks below.
            Debug.Log("GameEngineAutoplay: IsMenuInteractable, menu: " + menu + ", isOpen: " + menu.IsOpen + ", IsInteractable: " + menu.IsInteractable() + ", NotificationIsShown: " + menu.NotificationIsShown() + ", IsSpinnerActive: " + menu.IsSpinnerActive());
        }

        if(menu == null) {
            return false;
        }
        if(menu.IsOpen == false) {
            return false;
        }
        if(menu.IsInteractable() == false) {
            return false;
        }
        if(menu.IsSpinnerActive()) {
            return false;
        }
        return true;
    }

    #endregion
}
