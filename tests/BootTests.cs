using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start's "Menu" scene boots into the main menu and logs in with the device's account; the
// next start on the same data folder logs into the same account.
public class BootTests
{
	static MenuHeader Boot()
	{
		EngineHost.Reset();
		Scenes.Register();
		SceneManager.LoadScene("Menu");
		EngineHost.Run(3f);
		GameEngineMenu menu = GameEngineMenuManager.menuManager.CurrentMenu;
		Assert.True(menu is MenuMain && menu.IsOpen);
		Assert.True(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn());
		return UnityEngine.Object.FindObjectOfType<MenuHeader>();
	}

	[Fact]
	public void BootsIntoMainMenuAndLogsInToTheSameAccountAgain()
	{
		string folder = Path.Combine(Path.GetTempPath(), "BootTests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);

		MenuHeader header = Boot();
		string name = header.labelUserName.text;
		Assert.False(string.IsNullOrEmpty(name));
		Assert.Equal("500", header.labelCoins.text);
		Assert.Equal("20", header.labelCash.text);

		header = Boot();
		Assert.Equal(name, header.labelUserName.text);
		Assert.Equal("500", header.labelCoins.text);
		EngineHost.Reset();
		Directory.Delete(folder, true);
	}
}
