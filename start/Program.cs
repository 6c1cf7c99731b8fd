using System;

// The start: does the host's part of the engine. It is filled in as the game comes into the build.
public static class Program
{
	public static int Main(string[] args)
	{
		Console.Error.WriteLine("The game is not in the build yet.");
		return 1;
	}
}
