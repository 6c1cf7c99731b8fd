/*
 * On Start, the menu clones its template tile once per definition, fills in each clone, and then
 * removes the template. Each time the menu opens, it joins the screenPropertiesChanged event so
 * the grid lays itself out again for landscape or portrait. It also hides the ad banner while the
 * menu is open. The event is left again when the menu closes, and Close shows the banner again.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineMoreGamesMenu : Menu
{
    private AudioSource audioSource;
    public ScrollRect scrollRect;
    public RectTransform entriesList;
    public GameEngineMoreGames prefabGameEngineMoreGames;
    public GameEngineMoreGamesEntry sourceEntry;
    public GridLayoutGroup gridLayoutGroup;

    public override void Awake()
    {
        this.audioSource = GetComponent<AudioSource>();

        base.Awake();
    }

    public override void Start()
	{
        base.Start();

        // The first child of the scroll content serves as the template for every tile.
        sourceEntry = scrollRect.content.GetChild(0).GetComponent<GameEngineMoreGamesEntry>();

        foreach (var entry in prefabGameEngineMoreGames.definitions)
        {
            GameEngineMoreGamesEntry nEntry = Instantiate(sourceEntry.gameObject).GetComponent<GameEngineMoreGamesEntry>();
            nEntry.transform.SetParent(entriesList, false);

            nEntry.gameName = entry.gameName;
            nEntry.link = entry.storeLink.get();
            nEntry.imagePreview.sprite = entry.previewSprite;
            nEntry.labelDescription.text = entry.gameName.ToUpper();

            if (string.IsNullOrEmpty(entry.trailerLink.get()))
            {
                nEntry.imagePlayVideo.gameObject.SetActive(false);
            }
            else
            {
                nEntry.imagePlayVideo.gameObject.SetActive(true);
                nEntry.trailerLink = entry.trailerLink.get();
            }

            // Tiles without a store link for the current platform are hidden.
            if (string.IsNullOrEmpty(nEntry.link))
            {
                nEntry.gameObject.SetActive(false);
            }
        }

        // The template is removed at once rather than at the end of the frame, so it does not stay
        // among the tiles in the layout.
        DestroyImmediate(sourceEntry.gameObject);
    }

    public void OnScreenPropertiesChanged()
    {
        var rect = scrollRect.GetComponent<RectTransform>();

        // Landscape scrolls sideways with two rows, and each cell is one third of the view wide.
        // Portrait scrolls down with two columns, and each cell is one third of the view tall. For
        // example, a 900x600 landscape view gets 300x300 cells.
        if (Screen.width > Screen.height)
        {
            scrollRect.vertical = false;
            scrollRect.horizontal = true;

            gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            gridLayoutGroup.constraintCount = 2;

            gridLayoutGroup.cellSize = new Vector2(rect.rect.size.x / 3.0f, rect.rect.size.y / 2.0f);
            gridLayoutGroup.spacing = new Vector2(0.0f, 0.0f);

            gridLayoutGroup.startAxis = GridLayoutGroup.Axis.Vertical;
        }
        else
        {
            scrollRect.vertical = true;
            scrollRect.horizontal = false;

            gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            gridLayoutGroup.constraintCount = 2;

            gridLayoutGroup.cellSize = new Vector2(rect.rect.size.x / 2.0f, rect.rect.size.y / 3.0f);
            gridLayoutGroup.spacing = new Vector2(0.0f, 0.0f);

            gridLayoutGroup.startAxis = GridLayoutGroup.Axis.Horizontal;
        }

        scrollRect.GetComponent<GameEngineSnapScrollView>().RebuildContent();
    }

    public override void OnMenuOpen()
	{
        base.OnMenuOpen();

        // Paired with the removal in OnMenuClosed, so reopening the menu does not add the handler
        // twice.
        GameEngine.screenPropertiesChanged += OnScreenPropertiesChanged;

        OnScreenPropertiesChanged();

        scrollRect.verticalNormalizedPosition = 1.0f;

        // The layout and scroll reset run again 0.1 seconds later. The string must match the
        // method's name exactly.
        Invoke("FixupScroll", 0.1f);
    }

    public void FixupScroll()
    {
        OnScreenPropertiesChanged();

        scrollRect.verticalNormalizedPosition = 1.0f;
    }

    public override void OnMenuOpened()
    {
        GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(true);

        base.OnMenuOpened();
    }

    public override void OnMenuClosed()
	{
        base.OnMenuClosed();

        GameEngine.screenPropertiesChanged -= OnScreenPropertiesChanged;
    }

    private void Close()
    {
        // Undoes the banner hiding done in OnMenuOpened.
        GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(false);
        GameEngineMenuManager.menuManager.PopMenu(false);
    }

    public void OnCloseClicked()
    {
        GameEngineAudio.Instance.Click(false);

        Close();
    }

    public void OnGetItClicked(string url)
    {
        // Uses this menu's own AudioSource instead of the shared click sound.
        this.audioSource.Play();

		Application.OpenURL(url);
    }

    public void OnTrailersClicked()
    {
        GameEngineAudio.Instance.Click(false);

        Application.OpenURL("https://youtu.be/EXAMPLE_VIDEO?list=EXAMPLE_PLAYLIST");
    }

    public void OnFacebookClicked()
    {
        GameEngineAudio.Instance.Click(false);

        Application.OpenURL("https://www.facebook.com/ExampleStudio");
    }
    
    public void EnsureVisible(GameEngineMoreGamesEntry entry)
    {
        scrollRect.GetComponent<GameEngineSnapScrollView>().EnsureVisible(entry.transform, false, false);
    }
}
