// Stand-in for the Android device services (UnityEngine.AndroidJavaClass/AndroidJavaObject): there is no Java side, so every call is recorded, logged and answers nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		// Host side: every call made, e.g. "com.unity3d.player.UnityPlayer.currentActivity.ShowADPanel(123)".
		public static readonly List<string> calls = new List<string>();

		readonly string path;

		public AndroidJavaObject(string className, params object[] args) : this(className) { Record("new", args); }
		AndroidJavaObject(string path) { this.path = path; }

		void Record(string member, object[] args)
		{
			calls.Add(path + "." + member + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")");
			Debug.Log("AndroidJava: " + calls[calls.Count - 1]);
		}

		public void Call(string methodName, params object[] args) { Record(methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { Record(methodName, args); return default(ReturnType); }

		// A static object field (such as the current activity) is a handle whose calls are recorded too.
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			Record(fieldName, null);
			return typeof(FieldType) == typeof(AndroidJavaObject) ? (FieldType)(object)new AndroidJavaObject(path + "." + fieldName) : default(FieldType);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
