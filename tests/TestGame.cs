using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine is one per process: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the start does, on a data folder of its own (a device of its own, with no
// joypad plugged in).
public static class TestGame
{
	public static string NewDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
		return folder;
	}

	// Into the main menu, logged in (after 3 s; after less, the menu right after the start).
	public static void Boot(float seconds = 3f)
	{
		Rewired.ReInput.controllers.SetJoystick("Joypad", false);
		EngineHost.Reset();
		Scenes.Register();
		SceneManager.LoadScene("Menu");
		EngineHost.Run(seconds);
	}

	// What the engine logs (to standard error) while the action runs.
	public static string Log(Action action)
	{
		TextWriter stderr = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetError(stderr);
		}
		return log.ToString();
	}
}
