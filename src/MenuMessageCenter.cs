/*
 * Lists the player's message-center notifications as scrollable entries, rebuilt from
 * PlayerAccount each time the menu opens. Rebuild clears the old entries and instantiates one
 * NewsEntry per notification. It wires each entry to open the notification popup and links gamepad
 * navigation between the back button and the first entry. When OnMenuPoped runs, every entry
 * re-applies its own notification so its display can reflect changes made elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

public class MenuMessageCenter : Menu
{
	public NewsEntry prefabNewsEntry;
	public GameEngineScrollView scrollView;
	public ScrollRect scrollRect;
	public Button buttonBack;
	public Text labelNoNews;

	public override void Awake ()
	{
		base.Awake ();
	}

	public override void OnMenuOpened ()
	{
		base.OnMenuOpened ();
	}

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();
		Rebuild();
	}

	public virtual void Rebuild() {
		labelNoNews.gameObject.SetActive(true);
		// Cleared first so that an empty list leaves no down link pointing at a destroyed entry.
		buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(null);
		
		GameEngineMisc.DestroyChildGameObjects(scrollRect.content.transform, true, true, true);
		
		List<GameEnginePlayerAccountNotification> notifications = GameEngineSingleton<PlayerAccount>.Instance.GetMessageCenterNotifications();
		
		foreach (GameEnginePlayerAccountNotification notification in notifications) {
			NewsEntry newsEntry = null;
			newsEntry = GameObject.Instantiate(prefabNewsEntry.gameObject, Vector3.zero, Quaternion.identity).GetComponent<NewsEntry>();
			newsEntry.SetNotification(notification, menuManager.menuNotificationPopup);
			newsEntry.transform.SetParent(scrollRect.content, false);
			// foreach gives each iteration its own notification variable, so every handler opens
			// its own entry's notification rather than the last one.
			newsEntry.onClicked += delegate() {
				menuManager.PushMenu(menuManager.menuNotificationPopup);
				menuManager.menuNotificationPopup.ShowNotification(notification);
			};
		}
		
		scrollView.Scroll(GameEngineScrollView.ScrollTo.Top, true);
		
		// The back button and the first entry point at each other, so the gamepad can move both
		// ways; with no entries only the no-news label shows.
		if (scrollRect.content.childCount > 0) {
			buttonBack.GetComponent<GameEngineFocusable>().SetNavigationDown(scrollRect.content.GetChild(0).GetComponent<Selectable>());
			scrollRect.content.GetChild(0).GetComponent<GameEngineFocusable>().SetNavigationUp(buttonBack);
			labelNoNews.gameObject.SetActive(false);
		} else {
			labelNoNews.gameObject.SetActive(true);
		}
	}

	public override void OnMenuClose ()
	{
		base.OnMenuClose ();
	}

	public override void Update ()
	{
	}

	public override void OnMenuPoped (GameEngineMenu menu)
	{
		base.OnMenuPoped (menu);

		foreach (Transform newsEntry in scrollRect.content) {
			NewsEntry newEntry = newsEntry.GetComponent<NewsEntry>();
			newEntry.SetNotification(newEntry.notification, menuManager.menuNotificationPopup);
		}
	}

	public void OnBackClicked ()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		menuManager.BackMenu ();
	}
}
