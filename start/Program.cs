using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: the host's part of the engine. It registers the scenes, loads "Menu" and then runs the
// typed commands read from standard input, one a line.
public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		SceneManager.LoadScene("Menu");
		EngineHost.Frame();
		Commands commands = new Commands(Console.Out);
		string line;
		while (!EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
		{
			commands.Run(line);
		}
		if (!EngineHost.QuitRequested)
		{
			Application.Quit();
		}
		return 0;
	}
}
