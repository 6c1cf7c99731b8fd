/*
 * Plain data holder for one feed: its config values, cache file names and paths, image URLs, link
 * URLs and loaded textures, all filled in by GameEngineNewsfeed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineNewsfeedFeed {

	public bool isEnabled;
	public string name;
	public string imageLocalFileNameLandscape;
	public string imageLocalFilePathLandscape;
	public string imageLocalFileNamePortrait;
	public string imageLocalFilePathPortrait;
	public string imageUrlLandscape;
	public string imageUrlPortrait;
	public string linkUrl;
	public string linkAnalyticsUrl;
	
	public Texture2D imageTextureLandscape;
	public Texture2D imageTexturePortrait;
}
