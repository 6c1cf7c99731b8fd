/*
 * Keeps a list of promotional feeds read from the downloaded app config and decides when to open a
 * menu that shows the first one. When the config arrives, each enabled feed with a link gets its
 * landscape and portrait images. Each image is either loaded from a cache folder under the
 * persistent data path or fetched by a coroutine that saves it there. OnShowNewsfeed is the single
 * gate: it runs when the config arrives, when each image download finishes and when the location
 * changes, and it checks images, pacing, the stored next-show date and the location lists before
 * instantiating the menu prefab. The isShowing flag blocks a second menu until the menu calls
 * OnCloseNewsfeed, which moves the next-show date forward and saves it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

[Prefab]
public class GameEngineNewsfeed : GameEngineSingleton<GameEngineNewsfeed> {

	/// <summary>
	/// Holds GameEngineNewsfeedFeed objects. It is null until the first config download and is
	/// rebuilt on each one after that, and only element 0 is ever shown.
	/// </summary>
	ArrayList feeds;

	public GameObject gameEngineNewsFeedMenuPrefab;
	GameEngineNewsfeedMenu gameEngineNewsFeedMenu = null;

	/// <summary>
	/// Minimum gap between showings, counted from when the menu closes; with 3600, a feed closed at
	/// 12:00 can reappear after 13:00. The config key ShowEverySeconds overrides it.
	/// </summary>
	int showEverySeconds = 3600;
	/// <summary>
	/// Earliest time a showing is allowed; it is kept in storage so the gap survives restarts.
	/// </summary>
	System.DateTime nextShowDate;

	/// <summary>
	/// Comma-separated lists from config that are passed to
	/// GameEngineMisc.CommaSeparatedStringMatches; both stay null until config supplies them.
	/// </summary>
	string showLocations = null;
	string hideLocations = null;

	[HideInInspector]
	public bool isShowing = false;

 	/// <summary>
 	/// Minutes after the install date during which ShouldPace blocks showing; 0 turns pacing off.
 	/// </summary>
 	public int pacingFirstInterstitialAfterMinutes = 0;
	
	/// <summary>
	/// Set when a download coroutine starts and cleared when it ends, whether or not the download
	/// succeeded.
	/// </summary>
	public bool imageIsDownloadingPortrait;
	public bool imageIsDownloadingLandscape;

	/// <summary>
	/// The stored date defaults to DateTime.MinValue, so with nothing saved yet the date check in
	/// OnShowNewsfeed passes at once.
	/// </summary>
	void Awake() {

		GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;		
		GameEngine.locationChangedEvent += OnLocationChanged;
		
		nextShowDate = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("NewsfeedNextShownDate", System.DateTime.MinValue);
	}
	
	public void OnLocationChanged(string location) {
		OnShowNewsfeed();
	}

	/// <summary>
	/// Re-encodes the downloaded texture and loads the bytes into a new texture, whose 4x4
	/// placeholder size LoadImage replaces. It then rescales it to 1024x1024 with
	/// GameEngineTextureScale.Bilinear and writes it to filepath, the cache that
	/// OnAppConfigDownloaded reads back. A filename containing ".jpg" selects JPG for both encodes,
	/// and any other name selects PNG.
	/// </summary>
	public Texture2D DownloadNewsfeedImage(WWW www, string filename, string filepath) {

		Texture2D texture = null;

		byte[] textureData = null;
		if (filename.Contains(".jpg") == false) {
			textureData = www.texture.EncodeToPNG();
		} else {
			textureData = www.texture.EncodeToJPG();
		}

		texture = new Texture2D(4, 4);
		texture.LoadImage(textureData);
		GameEngineTextureScale.Bilinear(texture, 1024, 1024);

		if (filename.Contains(".jpg") == false) {
			textureData = texture.EncodeToPNG();
		} else {
			textureData = texture.EncodeToJPG();
		}

		File.WriteAllBytes(filepath, textureData);
		Debug.Log("GameEngineNewsfeed: Saving downloaded image " + filename + " to " + filepath);

		return texture;
	}
	
	/// <summary>
	/// Started by name from OnAppConfigDownloaded, so renaming it breaks that StartCoroutine string
	/// call. On success it stores the texture on the feed and calls OnShowNewsfeed again, because
	/// the feed could not be shown while this image was missing. On error it only logs and leaves
	/// the texture null.
	/// </summary>
	IEnumerator DownloadLandscapeNewsfeedImage(GameEngineNewsfeedFeed feed) {

		Debug.Log("GameEngineNewsfeed: Downloading landscape newsfeed image " + feed.imageUrlLandscape);
		WWW www = new WWW(feed.imageUrlLandscape);
		yield return www;

		if (string.IsNullOrEmpty(www.error)) {

			feed.imageTextureLandscape = DownloadNewsfeedImage(www, feed.imageLocalFileNameLandscape, feed.imageLocalFilePathLandscape);
			
			imageIsDownloadingLandscape = false;
			
			if (feed.imageTextureLandscape != null) {				
				OnShowNewsfeed();				
			} 
			
		} else {
			
			imageIsDownloadingLandscape = false;
			Debug.Log("GameEngineNewsfeed: Failed to download landscape image " + www.error);
			
		}
	} 
	
	/// <summary>
	/// Portrait counterpart of DownloadLandscapeNewsfeedImage, with the same steps applied to the
	/// portrait URL, file name and path.
	/// </summary>
	IEnumerator DownloadPortraitNewsfeedImage(GameEngineNewsfeedFeed feed) {

		Debug.Log("GameEngineNewsfeed: Downloading portrait newsfeed image " + feed.imageUrlPortrait);
		WWW www = new WWW(feed.imageUrlPortrait);
		yield return www;

		if (string.IsNullOrEmpty(www.error)) {
			
			feed.imageTexturePortrait = DownloadNewsfeedImage(www, feed.imageLocalFileNamePortrait, feed.imageLocalFilePathPortrait);

			imageIsDownloadingPortrait = false;

			if (feed.imageTexturePortrait != null) {				
				OnShowNewsfeed();				
			} 
			
		} else {
			
			imageIsDownloadingPortrait = false;
			Debug.Log("GameEngineNewsfeed: Failed to download portrait image " + www.error);
			
		}
	} 
	
	/// <summary>
	/// Rebuilds the feed list from the Newsfeed section of the app config. If that section is
	/// missing or not enabled, feeds stays an empty list, and OnShowNewsfeed then returns early.
	/// Settings absent from the config keep their current values, because the current fields are
	/// passed as defaults.
	/// </summary>
	void OnAppConfigDownloaded() {
		
		if (GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig == null) {
			return;
		}

		feeds = new ArrayList();
		
		GameEnginePropertyList newsfeedConfig = (GameEnginePropertyList)GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.GetValueForPath("Newsfeed");
		if (newsfeedConfig != null && newsfeedConfig.getBool("Enabled") == true) {

			showLocations = newsfeedConfig.getString("ShowLocations", showLocations);
			hideLocations = newsfeedConfig.getString("HideLocations", hideLocations);
			
			showEverySeconds = newsfeedConfig.getInt("ShowEverySeconds", showEverySeconds);

			GameEnginePropertyList pacing = (GameEnginePropertyList)GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.GetValueForPath("Newsfeed/Pacing");
			if (pacing != null) {
				pacingFirstInterstitialAfterMinutes = pacing.getInt("FirstNewsfeedAfterMinutes", 0);
			}

			// Only feeds that are enabled and have a Link are kept; the others are dropped without
			// a log.
			ArrayList newsFeedsArray = newsfeedConfig.GetValueForPath("Feeds") as ArrayList;
			foreach(GameEnginePropertyList feedConfig in newsFeedsArray) {
			
				if (feedConfig.getBool("Enabled")) {

					GameEngineNewsfeedFeed feed = new GameEngineNewsfeedFeed();
				
					feed.isEnabled = true;
					feed.name = feedConfig.getString("Name", "Unknown");

					feed.linkUrl = feedConfig.getString("Link");
					if (feed.linkUrl != null) {

						feed.linkAnalyticsUrl = feedConfig.getString("LinkAnalytics");
					
						feed.imageLocalFileNameLandscape = feedConfig.getString("ImageLocalFileNameLandscape");
						feed.imageLocalFileNamePortrait = feedConfig.getString("ImageLocalFileNamePortrait");
						
						// Cached images live in a Newsfeed folder under
						// Application.persistentDataPath. A null file name leaves the path null,
						// which skips both the cache and the download below.
						if (feed.imageLocalFileNameLandscape != null) {
							string dir = Path.Combine(Application.persistentDataPath,"Newsfeed");
							Directory.CreateDirectory(dir);
							dir = feed.imageLocalFilePathLandscape = Path.Combine(dir, feed.imageLocalFileNameLandscape);
						} else {
							feed.imageLocalFilePathLandscape = null;
						}
						if (feed.imageLocalFileNamePortrait != null) {
							string dir = Path.Combine(Application.persistentDataPath,"Newsfeed");
							Directory.CreateDirectory(dir);
							dir = feed.imageLocalFilePathPortrait = Path.Combine(dir, feed.imageLocalFileNamePortrait);
						} else {
							feed.imageLocalFilePathPortrait = null;
						}					
					
						feed.imageUrlLandscape = feedConfig.getString("ImageURLLandscape");
						feed.imageUrlPortrait = feedConfig.getString("ImageURLPortrait");
					
						// The feed is added before its images are ready. A download coroutine
						// later writes its texture into this same object, which OnShowNewsfeed
						// reads from the list.
						feeds.Add(feed);
					
						if (!string.IsNullOrEmpty(feed.imageLocalFilePathLandscape)) {
							// An existing file is used as it is and its URL is not fetched; only a
							// missing file starts a download.
							if (File.Exists(feed.imageLocalFilePathLandscape)) {
								Debug.Log("GameEngineNewsfeed: Loading cached landscape image from " + feed.imageLocalFilePathLandscape);							
								byte[] textureData = File.ReadAllBytes(feed.imageLocalFilePathLandscape);
								feed.imageTextureLandscape = new Texture2D(4, 4);
								feed.imageTextureLandscape.LoadImage(textureData);
							} else {
								imageIsDownloadingLandscape = true;
								StartCoroutine("DownloadLandscapeNewsfeedImage", feed);
							}
						}
						if (!string.IsNullOrEmpty(feed.imageLocalFilePathPortrait)) {
							if (File.Exists(feed.imageLocalFilePathPortrait)) {
								Debug.Log("GameEngineNewsfeed: Loading cached portrait image from " + feed.imageLocalFilePathPortrait);							
								byte[] textureData = File.ReadAllBytes(feed.imageLocalFilePathPortrait);
								feed.imageTexturePortrait = new Texture2D(4, 4);
								feed.imageTexturePortrait.LoadImage(textureData);
							} else {
								imageIsDownloadingPortrait = true;
								StartCoroutine("DownloadPortraitNewsfeedImage", feed);
							}
						}
						
					}					
				}			
			}			
		}

		// Tries to show straight away, which succeeds when every needed image came from the cache.
		OnShowNewsfeed();
	}	
		
	/// <summary>
	/// Sets isShowing before creating the menu. The menu reads feed in its Start, which runs after
	/// this assignment.
	/// </summary>
	void ShowNewsfeed(GameEngineNewsfeedFeed feed) {
	
		isShowing = true;
		
		GameObject gameEngineNewsfeedMenu = Instantiate(gameEngineNewsFeedMenuPrefab) as GameObject;
		this.gameEngineNewsFeedMenu = gameEngineNewsfeedMenu.GetComponent<GameEngineNewsfeedMenu>();
		this.gameEngineNewsFeedMenu.feed = feed;
	}

	/// <summary>
	/// Sets the next allowed showing to now plus showEverySeconds and saves storage at once, so a
	/// restart keeps the gap.
	/// </summary>
	public void SetNextShowDate() {
		nextShowDate = System.DateTime.Now.AddSeconds(showEverySeconds);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("NewsfeedNextShownDate", nextShowDate);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	public void OnCloseNewsfeed() {
		SetNextShowDate();
		isShowing = false;
	}

 	/// <summary>
 	/// True while now is before installDate plus the pacing minutes; with 30 minutes and an install
 	/// at 10:00, showing is blocked until 10:30.
 	/// </summary>
 	public bool ShouldPace() {
        	
        if (pacingFirstInterstitialAfterMinutes > 0) {
            System.DateTime paceUntil = GameEngineSingleton<GameEngineStorage>.Instance.installDate.AddMinutes(pacingFirstInterstitialAfterMinutes);
            if (System.DateTime.Compare(paceUntil, System.DateTime.Now) > 0) {
            	// Pace pace pace!
            	return true;
            }
        }

 		return false;
 	}

	public void OnShowNewsfeed(string location = null) {

		// If no location is passed in, then default it to the current location
		if (location == null) {
			location = GameEngineSingleton<GameEngine>.Instance.location;
		}

		// Returns without effect unless a location is known, no menu is open and at least one feed
		// exists.
		if (location == null || isShowing || feeds == null || feeds.Count == 0) {
			return;
		}

		GameEngineNewsfeedFeed feed = feeds[0] as GameEngineNewsfeedFeed;
		if (feed.isEnabled == false) {
			return;
		}
		
		// With Unknown orientation nothing is shown. Portrait needs the portrait image and any
		// landscape orientation needs the landscape one. If the image is missing the method
		// returns here, and a download coroutine calls it again once the image arrives.
		if (Screen.orientation != ScreenOrientation.Unknown) {
			if (Screen.orientation == ScreenOrientation.PortraitUpsideDown || Screen.orientation == ScreenOrientation.Portrait) {
				if (feed.imageTexturePortrait == null) {
					Debug.Log("GameEngineNewsfeed: No newsfeed image for portrait orientation");
					return;
				}
			}
			if (Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight){
				if (feed.imageTextureLandscape == null) {
					Debug.Log("GameEngineNewsfeed: No newsfeed image for landscape orientation");
					return;
				}
			}

	       	// Dont show a newsfeed if we are pacing
	       	if (ShouldPace()) {
	       		return;
	       	}

			if (System.DateTime.Now > nextShowDate) {

				// Hide rules come first: the feed is shown only if hideLocations matches neither
				// the location nor "All", and showLocations matches the location or "All".
				if (!GameEngineMisc.CommaSeparatedStringMatches(hideLocations, location) && !GameEngineMisc.CommaSeparatedStringMatches(hideLocations, "All")) {
				
					if (GameEngineMisc.CommaSeparatedStringMatches(showLocations, location) || GameEngineMisc.CommaSeparatedStringMatches(showLocations, "All")) {

						ShowNewsfeed(feed);
					}
				}			
			}
		}
	}
}
