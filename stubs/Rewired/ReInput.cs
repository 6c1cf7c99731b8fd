// Stand-in for Rewired (input manager): ReInput with its players and controllers; a joystick is connected when the host plugs one in.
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
			readonly List<string> joysticks = new List<string>();
			public int joystickCount => joysticks.Count;
			public string[] GetJoystickNames() => joysticks.ToArray();

			// Host side: a joystick plugged in or out.
			public void SetJoystick(string name, bool connected)
			{
				if (joysticks.Contains(name) == connected) return;
				if (connected) joysticks.Add(name); else joysticks.Remove(name);
				(connected ? ControllerConnectedEvent : ControllerDisconnectedEvent)?.Invoke(new ControllerStatusChangedEventArgs());
			}
		}
	}
}
