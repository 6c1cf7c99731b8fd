/*
 * One tile in the other-games menu. On Start it picks the "get" button art by platform: Amazon
 * gets its own sprite, and all other platforms share one. Clicking opens the store link passed
 * through MakeAffiliateLink. The video button opens the trailer link only when one is set. Both
 * links are filled in by GameEngineMoreGamesMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineMoreGamesEntry : MonoBehaviour
{
    private GameEngineMenuManager menuManager;

    public Text labelDescription;

    public string gameName;

    public Image imagePreview;

    public Image imageGet;

    [HideInInspector]
    public string link;

    [HideInInspector]
    public string trailerLink;

    public Image imagePlayVideo;

	public void Start()
	{
        menuManager = GameEngineMenuManager.menuManager;

        if (GameEngineDevice.Instance.platform == GameEngineDevice.Platform.Amazon)
        {
            this.imageGet.sprite = Resources.Load<Sprite>("GameEngineMoreGamesMenuGetAmazon");
        }
        else
        {
            this.imageGet.sprite = Resources.Load<Sprite>("GameEngineMoreGamesMenuGetAndroid");
        }
	}
	
    public void OnClick()
    {
        GameEngineAudio.Instance.Click(false);

        Debug.Log("open url: " + GameEngine.Instance.MakeAffiliateLink(this.link));

        Application.OpenURL(GameEngine.Instance.MakeAffiliateLink(this.link));
    }

    public void OnPlayVideoClicked()
    {
        if (!string.IsNullOrEmpty(this.trailerLink))
        {
            GameEngineAudio.Instance.Click(false);

            Application.OpenURL(this.trailerLink);
        }
    }
}
