/*
 * Settings menu that shows and changes audio mute and graphics quality. Each change handler plays
 * a click, writes the new value into the audio or quality singleton, then calls UpdateOptions.
 * UpdateOptions repaints the five toggle images from that singleton state, not from the button
 * that was pressed, so after every change the display matches the stored setting. Opening the menu
 * runs the same refresh and also sets whether the restore-purchases panel is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuOptions : Menu
{
	public override void Awake()
	{
		base.Awake();
	}

	public override void OnMenuOpen()
	{
        
        base.OnMenuOpen();
		this.UpdateOptions();
		
        // The restore-purchases panel is hidden when in-app purchases should not be shown, or when
        // the remote config flag Pricing/RemoveAdsInAppDisabled is true; a missing flag counts as
        // false.
        if (!GameEngineSingleton<GameEngineInAppPurchase>.Instance.ShouldShowInApps() || GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Pricing/RemoveAdsInAppDisabled", false))
		{
			this.panelRestorePurchases.gameObject.SetActive(false);
        }
		else
		{
			this.panelRestorePurchases.gameObject.SetActive(true);
		}
        this.panelRestorePurchases.gameObject.SetActive(false);
    }

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
	}

	/// <summary>
	/// Resets all five images to the inactive colour, then highlights exactly one sound image and
	/// at most one quality image. A quality level other than Low, Medium or High leaves all three
	/// quality images inactive.
	/// </summary>
	public void UpdateOptions()
	{
		this.imageQualityLow.color = this.colorInactiveSettingsButton;
		this.imageQualityMedium.color = this.colorInactiveSettingsButton;
		this.imageQualityHigh.color = this.colorInactiveSettingsButton;
		this.imageSoundOn.color = this.colorInactiveSettingsButton;
		this.imageSoundOff.color = this.colorInactiveSettingsButton;
		if (GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio)
		{
			this.imageSoundOff.color = this.colorActiveSettingsButton;
		}
		else
		{
			this.imageSoundOn.color = this.colorActiveSettingsButton;
		}
		if (GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Low)
		{
			this.imageQualityLow.color = this.colorActiveSettingsButton;
		}
		else if (GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Medium)
		{
			this.imageQualityMedium.color = this.colorActiveSettingsButton;
		}
		else if (GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.High)
		{
			this.imageQualityHigh.color = this.colorActiveSettingsButton;
		}
	}

	/// <summary>
	/// The refresh reads the level back through GetQualityLevelEnum, so it shows what the quality
	/// singleton actually stored.
	/// </summary>
	public void OnQualityChanged(int quality)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<GameEngineQuality>.Instance.SetQualityLevel(quality);
		this.UpdateOptions();
	}

	public void OnAudioChanged(bool muted)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio = !muted;
		this.UpdateOptions();
		// Music follows the mute flag as it was just stored: muted stops the background music, and
		// unmuted starts it.
		if (GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
		}
		else
		{
			GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
		}
	}

	public void OnRestorePurchases()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.RestorePurchases();
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		// Back always goes to menuGameMode, whichever menu opened this one.
		this.menuManager.ShowMenu(this.menuGameMode, null, null, null, null);
		UnityEngine.Debug.Log("设置界面,返回按钮按下");
		CustomerService.Instance_.imgHealthyAds.SetActive(true);
    }

	public void ResetGameProgress()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
	}

	public Image imageQualityLow;

	public Image imageQualityMedium;

	public Image imageQualityHigh;

	public Image imageSoundOn;

	public Image imageSoundOff;

	public Color colorInactiveSettingsButton;

	public Color colorActiveSettingsButton;

	public Transform panelRestorePurchases;

	public Dialog prefabDialog;

	public Menu menuGameMode;
}
