// Stand-in for Rewired (input manager): ReInput with its players and controllers; no device is ever connected.
using System;
using System.Collections.Generic;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

	public class ControllerStatusChangedEventArgs : EventArgs { }

	public static class ReInput
	{
		public static bool isReady => true;
		public static PlayerHelper players { get; } = new PlayerHelper();
		public static ControllerHelper controllers { get; } = new ControllerHelper();
		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		// Host side: the action name behind each action id that Player.GetButtonDown(int) is asked for.
		public static readonly Dictionary<int, string> actionNames = new Dictionary<int, string>();

		public sealed class PlayerHelper
		{
			readonly Player[] list = { new Player() };
			public int playerCount => list.Length;
			public Player GetPlayer(int playerId) => playerId >= 0 && playerId < list.Length ? list[playerId] : null;
		}

		public sealed class ControllerHelper
		{
			public int joystickCount => 0;
			public string[] GetJoystickNames() => new string[0];
		}
	}
}
