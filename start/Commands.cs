using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The typed commands: wait, tap, type, axis, press, release, back, move, submit, show, quit. Each
// echoes what it did.
public class Commands
{
	readonly TextWriter output;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	public void Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		string arg = words.Length > 1 ? words[1] : null;
		string rest = words.Length > 2 ? words[2] : null;
		switch (words[0])
		{
			case "wait": Wait(Number(arg)); break;
			case "tap": Tap(arg, rest); break;
			case "type": Type(arg, rest ?? ""); break;
			case "axis": Axis(line.Trim().Substring(4).Trim()); break;
			case "press": Press(arg, true); output.WriteLine("pressed " + arg); break;
			case "release": Press(arg, false); output.WriteLine("released " + arg); break;
			case "back": Joypad("back", "Escape", "UICancel"); break;
			case "move": Joypad("moved " + arg, arg + "Arrow"); break;
			case "submit": Joypad("submitted", "Return"); break;
			case "show": output.Write(Show()); break;
			case "quit": Application.Quit(); EngineHost.Frame(); output.WriteLine("quit"); break;
			default: output.WriteLine("unknown command: " + words[0]); break;
		}
	}

	// "axis Move Horizontal 1": the name may hold spaces, the value is the last word.
	void Axis(string nameAndValue)
	{
		int space = nameAndValue.LastIndexOf(' ');
		string name = space < 0 ? nameAndValue : nameAndValue.Substring(0, space).Trim();
		float value = Number(space < 0 ? null : nameAndValue.Substring(space + 1));
		Rewired.ReInput.players.GetPlayer(0).SetAxis(name, value);
		output.WriteLine("axis " + name + " = " + value.ToString(CultureInfo.InvariantCulture));
	}

	// A key by its name (Escape: the phone's back key), else a button of the input manager.
	static void Press(string name, bool down)
	{
		KeyCode key;
		if (Enum.TryParse(name, true, out key))
		{
			EngineHost.SetKey(key, down);
		}
		else
		{
			Rewired.ReInput.players.GetPlayer(0).SetButton(name, down);
		}
	}

	// A joypad's button pushed for a frame: the keys and actions it gives. The joypad is plugged in
	// from its first push on.
	void Joypad(string done, params string[] names)
	{
		Rewired.ReInput.controllers.SetJoystick("Joypad", true);
		foreach (bool down in new[] { true, false })
		{
			foreach (string name in names)
			{
				Press(name, down);
			}
			EngineHost.Frame();
		}
		output.WriteLine(done);
	}

	static float Number(string text)
	{
		float value;
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	// Game time, one frame a 1/60 s; while another process may be talking to this one through the
	// relay, the frames keep to the clock.
	void Wait(float seconds)
	{
		int frames = (int)Math.Round(seconds * 60f);
		DateTime start = DateTime.UtcNow;
		for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
		{
			EngineHost.Frame();
			if (PhotonNetwork.connected)
			{
				TimeSpan ahead = start.AddSeconds((i + 1) / 60.0) - DateTime.UtcNow;
				if (ahead > TimeSpan.Zero)
				{
					Thread.Sleep(ahead);
				}
			}
		}
		output.WriteLine("waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s");
	}

	// The active instance of a component named by its type (or "Object/Type": on the object of that
	// name, "Object#n/Type": on the n-th of them): the one on the open menu first.
	static Component Find(string typeName)
	{
		int slash = typeName.LastIndexOf('/');
		string[] objectName = slash < 0 ? null : typeName.Substring(0, slash).Split('#');
		int n = objectName != null && objectName.Length > 1 ? (int)Number(objectName[1]) : 1;
		typeName = typeName.Substring(slash + 1);
		Component[] found = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.GetType().Name == typeName && (objectName == null || c.name == objectName[0])).ToArray<Component>();
		GameEngineMenuManager manager = GameEngineMenuManager.menuManager;
		Component[] inMenu = manager != null && manager.CurrentMenu != null ? found.Where(c => c.transform.IsChildOf(manager.CurrentMenu.transform)).ToArray() : new Component[0];
		return (inMenu.Length > 0 ? inMenu : Enumerable.Reverse(found)).ElementAtOrDefault(n - 1);
	}

	void Tap(string target, string arg)
	{
		string[] parts = (target ?? "").Split('.');
		Component component = parts.Length == 2 ? Find(parts[0]) : null;
		MethodInfo method = component == null ? null : component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length <= (arg == null ? 0 : 1) && m.GetParameters().All(p => p.ParameterType.IsPrimitive || p.ParameterType == typeof(string) || p.ParameterType.IsEnum));
		if (method == null)
		{
			output.WriteLine("nothing to tap: " + target);
			return;
		}
		object[] values = method.GetParameters().Select(p => Convert(arg, p.ParameterType)).ToArray();
		try
		{
			method.Invoke(component, values);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
		output.WriteLine("tapped " + target + (arg != null ? " " + arg : ""));
		EngineHost.Frame();
	}

	static object Convert(string text, System.Type type)
	{
		if (type.IsEnum)
		{
			return Enum.Parse(type, text);
		}
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	void Type(string target, string text)
	{
		string[] parts = (target ?? "").Split('.');
		Component component = parts.Length == 2 ? Find(parts[0]) : null;
		FieldInfo field = component == null ? null : component.GetType().GetField(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		object value = field == null ? null : field.GetValue(component);
		if (value is InputField)
		{
			((InputField)value).text = text;
		}
		else if (field != null && field.FieldType == typeof(string))
		{
			field.SetValue(component, text);
		}
		else
		{
			output.WriteLine("nothing to type into: " + target);
			return;
		}
		output.WriteLine("typed " + target + " " + text);
	}

	// The open menu and the focused control, then the texts that are active on the open menus, the
	// header and the HUD.
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		GameEngineMenuManager manager = GameEngineMenuManager.menuManager;
		text.AppendLine("menu: " + (manager != null && manager.CurrentMenu != null ? manager.CurrentMenu.name : "none"));
		GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
		Selectable focus = selected != null ? selected.GetComponent<Selectable>() : null;
		if (focus != null && focus.IsActive())
		{
			GameEngineMenu owner = focus.GetComponentInParent<GameEngineMenu>();
			text.AppendLine("  focus: " + (owner != null ? owner.name : focus.transform.root.name) + "/" + focus.name);
		}
		foreach (Component owner in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(c => (c is GameEngineMenu && ((GameEngineMenu)c).IsOpen) || c is MenuHeader || c is HUD))
		{
			foreach (Text label in owner.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
			{
				text.AppendLine("  " + owner.name + "/" + label.name + ": " + label.text.Replace("\n", " | "));
			}
		}
		return text.ToString();
	}
}
