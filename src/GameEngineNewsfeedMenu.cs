/*
 * Runs the popup that GameEngineNewsfeed instantiates for one feed. Awake picks one close button
 * for the current orientation and starts every close button hidden. Start sets the image, moves
 * the menu on top, hides the banner ad and tells the ads system that an interstitial is showing.
 * Update fades in the chosen close button after a delay. Close reverses the Awake and Start
 * changes, reports the close to GameEngineNewsfeed and destroys the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Purchasing;    
using UnityEngine.UI;

public class GameEngineNewsfeedMenu : MonoBehaviour {

	private AudioSource audioSource;

	public Image newsFeedImage;
	public GameEngineNewsfeedFeed feed;

	public CanvasGroup canvasGroupCloseButtonLeftLandscape;
	public Button buttonCloseButtonLeftLandscape;
	public CanvasGroup canvasGroupCloseButtonRightLandscape;
	public Button buttonCloseButtonRightLandscape;

	public CanvasGroup canvasGroupCloseButtonLeftPortrait;
	public Button buttonCloseButtonLeftPortrait;
	public CanvasGroup canvasGroupCloseButtonRightPortrait;
	public Button buttonCloseButtonRightPortrait;

	public CanvasGroup canvasGroupCloseButton;
	public Button buttonCloseButton;

	/// <summary>
	/// Unscaled seconds since Awake; Update compares it with the delay and fade times.
	/// </summary>
	public float time;
	public float timeCloseButtonDelay = 2.0f;
	public float timeCloseButtonFadeIn = 1.0f;
	
	public void Awake() {

		// Don't send navigation events to views being faded out
		GameEngineSingleton<GameEngineInput>.Instance.SendNavigationEvents(false);

		// Close button always starts hidden
		canvasGroupCloseButton.alpha = 0.0f;
		
		time = 0;

		// A random value from 0 to 1 picks the side unless the config says Left or Right; values
		// above 0.5 choose the right button.
		float closeButtonPosition = UnityEngine.Random.value;
		
		// Default values for close button can be set in the app config
		timeCloseButtonDelay = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Newsfeed/CloseButtonDelay", timeCloseButtonDelay * 1000) / 1000.0f;
		timeCloseButtonFadeIn = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Newsfeed/CloseButtonFade", timeCloseButtonFadeIn * 1000) / 1000.0f;

		if (GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig != null) {
			string closeButtonPositionString = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getString("Newsfeed/CloseButtonPosition");
			if (!string.IsNullOrEmpty(closeButtonPositionString)) {
				if (closeButtonPositionString.Equals("Left", System.StringComparison.OrdinalIgnoreCase)) {
					closeButtonPosition = 0.0f;
				} else if (closeButtonPositionString.Equals("Right", System.StringComparison.OrdinalIgnoreCase)) {
					closeButtonPosition = 1.0f;
				}
			}
		}
		
		// In portrait, the landscape buttons are deactivated and both portrait buttons are
		// activated but transparent and not interactable. Only the chosen one is later revealed by
		// Update, so the other stays invisible. The else branch mirrors this for landscape.
		if (Screen.orientation == ScreenOrientation.PortraitUpsideDown || Screen.orientation == ScreenOrientation.Portrait) {

			if (closeButtonPosition > 0.5f) {
				buttonCloseButton = buttonCloseButtonRightPortrait;
				canvasGroupCloseButton = canvasGroupCloseButtonRightPortrait;
			} else {
				buttonCloseButton = buttonCloseButtonLeftPortrait;
				canvasGroupCloseButton = canvasGroupCloseButtonLeftPortrait;
			}

			buttonCloseButtonRightLandscape.gameObject.SetActive(false);
			canvasGroupCloseButtonRightLandscape.gameObject.SetActive(false);

			buttonCloseButtonLeftLandscape.gameObject.SetActive(false);
			canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(false);

			buttonCloseButtonRightPortrait.gameObject.SetActive(true);
			canvasGroupCloseButtonRightPortrait.gameObject.SetActive(true);
			
			buttonCloseButtonLeftPortrait.gameObject.SetActive(true);
			canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(true);
			
			buttonCloseButtonRightPortrait.interactable = false;
			buttonCloseButtonLeftPortrait.interactable = false;
			
			canvasGroupCloseButtonRightPortrait.alpha = 0.0f;
			canvasGroupCloseButtonLeftPortrait.alpha = 0.0f;
		
		} else {

			if (closeButtonPosition > 0.5f) {
				buttonCloseButton = buttonCloseButtonRightLandscape;
				canvasGroupCloseButton = canvasGroupCloseButtonRightLandscape;
			} else {
				buttonCloseButton = buttonCloseButtonLeftLandscape;
				canvasGroupCloseButton = canvasGroupCloseButtonLeftLandscape;
			}

			buttonCloseButtonRightLandscape.gameObject.SetActive(true);
			canvasGroupCloseButtonRightLandscape.gameObject.SetActive(true);

			buttonCloseButtonLeftLandscape.gameObject.SetActive(true);
			canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(true);

			buttonCloseButtonRightPortrait.gameObject.SetActive(false);
			canvasGroupCloseButtonRightPortrait.gameObject.SetActive(false);
			
			buttonCloseButtonLeftPortrait.gameObject.SetActive(false);
			canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(false);
			
			buttonCloseButtonRightLandscape.interactable = false;
			buttonCloseButtonLeftLandscape.interactable = false;
			
			canvasGroupCloseButtonRightLandscape.alpha = 0.0f;
			canvasGroupCloseButtonLeftLandscape.alpha = 0.0f;
		
		}
	}

	// Use this for initialization
	public void Start () {
		
		audioSource = GetComponent<AudioSource>();

		// Applies the feed image. GameEngineNewsfeed assigns feed right after Instantiate, which
		// is before Start runs.
		OnScreenPropertiesChanged();
		
		// Moves the menu after its siblings, so it draws on top of them.
		transform.SetAsLastSibling();
	
		// Make sure the banner ad is hidden
		GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(true);
		// The matching unsubscribe is in Close.
		GameEngine.screenPropertiesChanged += OnScreenPropertiesChanged;
		GameEngineSingleton<GameEngineAds>.Instance.WillShowInterstitial();

		buttonCloseButton.interactable = false;
	}

	/// <summary>
	/// Uses the portrait texture in portrait orientations and otherwise, or when that texture is
	/// missing, falls back to the landscape one. If neither exists the sprite is left unchanged.
	/// Each call builds a new centered sprite covering the whole texture.
	/// </summary>
	public void OnScreenPropertiesChanged() {

		if (feed != null) {
			if (Screen.orientation == ScreenOrientation.PortraitUpsideDown || Screen.orientation == ScreenOrientation.Portrait) {
				if (feed.imageTexturePortrait != null) {
					newsFeedImage.sprite = Sprite.Create(feed.imageTexturePortrait, new Rect(0, 0, feed.imageTexturePortrait.width, feed.imageTexturePortrait.height), new Vector2(0.5f, 0.5f)); 
					return;
				}
			}
		
			// Default to landscape texture
			if (feed.imageTextureLandscape != null) {			
				newsFeedImage.sprite = Sprite.Create(feed.imageTextureLandscape, new Rect(0, 0, feed.imageTextureLandscape.width, feed.imageTextureLandscape.height), new Vector2(0.5f, 0.5f)); 
				return;
			}				
		}
	}
	
	// Update is called once per frame
	public void Update () {

		// Unscaled time keeps the fade running while timeScale is 0. With a delay of 2 and a fade
		// of 1, alpha at 2.5 seconds is 1 - (3 - 2.5) = 0.5 and reaches 1 at 3 seconds. The button
		// is clickable as soon as the delay passes, while it is still nearly transparent.
		time += Time.unscaledDeltaTime;
		if (time > timeCloseButtonDelay) {
			buttonCloseButton.interactable = true;
			canvasGroupCloseButton.alpha = 1.0f - (timeCloseButtonDelay + timeCloseButtonFadeIn - time);
			if (canvasGroupCloseButton.alpha > 1) {
				canvasGroupCloseButton.alpha = 1;
			}
		}
	}

	/// <summary>
	/// Reverses the changes made in Awake and Start, and lets GameEngineNewsfeed clear isShowing
	/// and set the next show date before the menu object is destroyed.
	/// </summary>
	private void Close() {
		GameEngineSingleton<GameEngineAds>.Instance.WillHideInterstitial();
		GameEngineSingleton<GameEngineNewsfeed>.Instance.OnCloseNewsfeed();
		GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(false);
		GameEngine.screenPropertiesChanged -= OnScreenPropertiesChanged;

		// Resend navigation events
		GameEngineSingleton<GameEngineInput>.Instance.SendNavigationEvents(true);
		
		Destroy(this.gameObject);
	}	
	
	/// <summary>
	/// Waits half a second of real time, unaffected by timeScale, which gives the click sound time
	/// to play before Close destroys the object along with its AudioSource.
	/// </summary>
	IEnumerator callOnCloseDelayed() {
		
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < (start + 0.5f)) {
			yield return null;
		}
		
		Close();	
	}
	
	public void OnCloseClicked() {
				
		audioSource.Play();
		StartCoroutine(callOnCloseDelayed());
	}
	
	/// <summary>
	/// Requests the analytics URL and ignores the response.
	/// </summary>
	IEnumerator OpenAnalyticsURL(string url) {
		WWW www = new WWW(url);
		yield return www;
	}

	/// <summary>
	/// Opens the feed link after passing it through MakeAffiliateLink, and the menu stays open.
	/// When a LinkAnalytics URL is configured, its request runs alongside.
	/// </summary>
	public void OnImageClicked() {

		audioSource.Play();

		if (feed.linkAnalyticsUrl != null) {
			StartCoroutine(OpenAnalyticsURL(feed.linkAnalyticsUrl));
		}
        Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(feed.linkUrl));
	}
}
