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
		TestGame.Boot();
		Assert.True(GameEngineMenuManager.menuManager.menuMain.IsOpen);
		Assert.True(GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn());
		return UnityEngine.Object.FindObjectOfType<MenuHeader>();
	}

	[Fact]
	public void BootsIntoMainMenuAndLogsInToTheSameAccountAgain()
	{
		string folder = TestGame.NewDataFolder();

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
