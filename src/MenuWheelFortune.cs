/*
 * Wheel-of-fortune menu. On open it sets the headers, initialises the wheel, configures it from
 * the account's spinnable configuration and prefetches a rewarded video. Buying a premium spin,
 * watching a video and forfeiting a spin each show a spinner and call the account. The spinner is
 * then hidden and the menu goes on, whether the call succeeded or failed. Back chooses between
 * leaving, a dialog to confirm giving up an unused spin, and a video offer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

using StoreProduct = SCPalyerAccountCommon.StoreProduct;




public class MenuWheelFortune : Menu 
{
	public Button buttonBack;
	public Dialog prefabDialog;
	public WheelOfFortune wheelOfFurtune;
	public GameEngineItemDefinition itemPurchasePremiumSpin;
    /// <summary>
    /// Reset to false on every open; OnBackClicked offers a video spin only when this is true.
    /// </summary>
    public bool lastSpinWasFreeSpin;
    
    public override void Awake ()
	{
		base.Awake ();

	}

	public override void OnMenuOpen()
	{
		wheelOfFurtune.labelHeader.text = "命运之轮";
		wheelOfFurtune.labelHeaderSmall.text = "每天免费的机会";


		wheelOfFurtune.InitWheel();
		this.UpdateAvailableSpin ();
        lastSpinWasFreeSpin = false;

        base.OnMenuOpen ();
		GameEngineSingleton<GameEngineAds>.Instance.FetchRewardedVideo ();
	}

	public override void OnMenuOpened()
	{
		base.OnMenuOpened ();
	}

	/// <summary>
	/// When the account returns null for the spinnable configuration, the wheel is configured with
	/// the premium configuration, so Configure never receives null.
	/// </summary>
	public void UpdateAvailableSpin()
	{
		var spins = GameEngineSingleton<PlayerAccount>.Instance.SpinGetSpinnable ();
		if(spins==null)
		{
			spins = GameEngineSingleton<PlayerAccount>.Instance.spinConfigurations.Premium;
		}

		wheelOfFurtune.Configure(spins);
	}

	/// <summary>
	/// After a purchase, spin configurations are refreshed from the account before the wheel is
	/// reconfigured. If the purchase or the refresh fails, the spinner is still hidden and the
	/// wheel is reconfigured from the data already held.
	/// </summary>
	public void PurchasePremiumSpin()
	{
		ShowPurchasingSpinner ();
		GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem (itemPurchasePremiumSpin, delegate(GameEnginePurchaseItemResult result) {

			GameEngineSingleton<PlayerAccount>.Instance.SpinUpdateConfigurations(delegate () {

				this.HideSpinner ();
				this.UpdateAvailableSpin ();

			}, delegate (GameEnginePlayerAccountErrorExecuteCloudScript error) {

				this.HideSpinner ();
				this.UpdateAvailableSpin ();

			});

		}, delegate(GameEnginePlayerAccountErrorPurchase error) {
			this.HideSpinner ();
			this.UpdateAvailableSpin ();

		});
			
	}

	public override void Update ()
	{
		base.Update ();
	}

	public override void UpdateAutoplay()
	{

		base.UpdateAutoplay ();


		// Back is tried first at 1 in 250 per update, because Range(0, 250) returns 0 to 249.
		// Otherwise spin is tried at 1 in 200. Each one needs its button to be active and
		// interactable.
		if (buttonBack.IsActive () && buttonBack.interactable && UnityEngine.Random.Range (0, 250) == 1) {
			OnBackClicked ();
		}
		else if (wheelOfFurtune.buttonSpin.IsActive () && wheelOfFurtune.buttonSpin.interactable && UnityEngine.Random.Range (0, 200) == 1) {
			wheelOfFurtune.PushClicked (false);
		}
	}





	/// <summary>
	/// Checks in order. A spinnable premium spin is cancelled and the menu left at once. Any other
	/// spinnable spin gets a confirm dialog. After a free spin, if a video spin is available and an
	/// ad is ready, a video offer appears. In every other case the menu is left.
	/// </summary>
	public void OnBackClicked()
	{
		if (wheelOfFurtune.spinConfiguration != null && wheelOfFurtune.spinConfiguration.CanSpin && wheelOfFurtune.spinConfiguration.Premium) 
		{
			wheelOfFurtune.spinConfiguration.cancelled = true;
			BackToMenu (playClick: true);
            return;
		}

        if (wheelOfFurtune.spinConfiguration != null && wheelOfFurtune.spinConfiguration.CanSpin)
        {
            GameEngineSingleton<GameEngineAudio>.Instance.Click();

            var dialog = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
            
            dialog.labelHeader.text = "失去你的旋转";
            dialog.labelButtonLeft.text = "失去";
            dialog.labelButtonRight.text = "旋转";
            dialog.labelTitle.text = "你确定要错过获得免费物品的机会吗?".ToUpper();
            dialog.labelText.text = string.Empty;
            // Closing the dialog counts as the left button, so it gives up the spin. Focus starts
            // on the right (spin) button.
            dialog.onCloseIsLeft = true;
            dialog.onLeftButton = OnMissSpin;
            dialog.onRightButton = OnSpin;
            dialog.initialSelectedGameObject = dialog.panelButtonRight;

            menuManager.PushMenu(dialog);

            if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
            {
                // Autoplay answers after 1 to 3 seconds. Range(0, 100) > 50 holds for 51 to 99, so
                // losing the spin is chosen 49 times in 100.
                if (UnityEngine.Random.Range(0, 100) > 50)
                {
                    dialog.Invoke("OnLeftButtonClicked", UnityEngine.Random.Range(1.0f, 3.0f));
                }
                else
                {
                    dialog.Invoke("OnRightButtonClicked", UnityEngine.Random.Range(1.0f, 3.0f));
                }
            }
            return;
        }

        if (wheelOfFurtune.spinConfiguration != null && wheelOfFurtune.spinConfiguration.VideoSpinAvailable && lastSpinWasFreeSpin && GameEngineSingleton<GameEngineAds>.Instance.IsRewardedVideoAvailable())
        {
            GameEngineSingleton<GameEngineAudio>.Instance.Click();

            var dialog = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();

            dialog.labelHeader.text = "再来一次免费的尝试";
            dialog.labelButtonLeft.text = "不用了，谢谢";
            dialog.labelButtonRight.text = "是的，看录像";
            dialog.labelTitle.text = "通过观看短视频再次免费旋转并赢得比赛!".ToUpper();
            dialog.labelText.text = string.Empty;
            dialog.onCloseIsLeft = true;
            // This dialog stays open after a button click; WatchVideo and MissWatchVideo each pop
            // it themselves.
            dialog.dontCloseOnButtonClick = true;
            dialog.onLeftButton = MissWatchVideo;
            dialog.onRightButton = WatchVideo;
            dialog.initialSelectedGameObject = dialog.panelButtonRight;

            menuManager.PushMenu(dialog);

            if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
            {
                // Autoplay always declines the video.
                dialog.Invoke("OnLeftButtonClicked", UnityEngine.Random.Range(1.0f, 3.0f));
            }
            return;
        }

        BackToMenu(playClick: true);
    }

    /// <summary>
    /// The dialog is popped only in the completion callback of ShowRewardedVideo. The account then
    /// records the watched video, and the wheel is reconfigured whether that call succeeds or
    /// fails.
    /// </summary>
    public void WatchVideo(Dialog dialog)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(this, "WheelFortune", delegate ()
        {
			dialog.menuManager.PopMenu();

			this.ShowSpinner();
			GameEngineSingleton<PlayerAccount>.Instance.SpinWatchedVideo(delegate() {

				this.HideSpinner ();
				this.UpdateAvailableSpin ();

			}, delegate (GameEnginePlayerAccountErrorExecuteCloudScript error){
				this.HideSpinner ();
				this.UpdateAvailableSpin ();
			});
        });
    }

    public void MissWatchVideo(Dialog dialog)
    {
        dialog.menuManager.PopMenu();
        BackToMenu(playClick: false);
    }

    public void OnSpin(Dialog dialog)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        wheelOfFurtune.PushClicked(true);
    }

    /// <summary>
    /// Gives up a pending spin. It marks the spin cancelled, then runs the RewardSpin cloud script
    /// with Reward false and the spin's Premium flag. A Spins entry in the result updates the
    /// stored configuration. Success and error both end by leaving the menu, and a config that is
    /// not spinnable leaves at once.
    /// </summary>
    public void OnMissSpin(Dialog dialog)
    {
        var config = wheelOfFurtune.spinConfiguration;

        if (config != null && wheelOfFurtune.spinConfiguration.CanSpin)
        {
            wheelOfFurtune.spinConfiguration.cancelled = true;

            this.ShowSpinner();
            GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("RewardSpin", new Dictionary<string, object>() { { "Reward", false }, { "Premium", wheelOfFurtune.spinConfiguration.Premium } }, delegate (GameEnginePlayerAccountExecuteCloudScriptResult result, Dictionary<string, object> resultArguments) {
                if (resultArguments.ContainsKey("Spins"))
                {
                    GameEngineSingleton<PlayerAccount>.Instance.SpinGotConfiguration(resultArguments["Spins"].ToString());
                }

	            this.HideSpinner ();
	            this.BackToMenu (playClick: true);
			}, delegate (GameEnginePlayerAccountErrorExecuteCloudScript error){
				this.HideSpinner ();
				this.BackToMenu (playClick: true);
			});
        }
        else
        {
            BackToMenu(playClick: true);
        }
    }
    
	/// <summary>
	/// Stops the wheel if it is assigned and logs an error if not, then goes back one menu. A
	/// playClick of false skips the exit click, as MissWatchVideo does.
	/// </summary>
	public void BackToMenu(bool playClick = true)
	{
		if (playClick == true) 
		{
			GameEngineSingleton<GameEngineAudio>.Instance.Click (isExiting: true);
		}

		if (wheelOfFurtune == null) 
		{
			Debug.LogError("Odd null reference, MenuWheelOfFortune::wheelOfFurtune");
		}
		else
			wheelOfFurtune.Stop ();

		menuManager.BackMenu ();
	}
}
