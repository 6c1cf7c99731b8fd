// Stand-in for the Android device services (UnityEngine.AndroidJavaClass/AndroidJavaObject): there is no Java side, so every call is logged and answers nothing.
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string path;

		public AndroidJavaObject(string className, params object[] args) : this(className) { Record("new", args); }
		AndroidJavaObject(string path) { this.path = path; }

		// Logged as e.g. "AndroidJava: com.unity3d.player.UnityPlayer.currentActivity.ShowADPanel(123)".
		void Record(string member, object[] args) { Debug.Log("AndroidJava: " + path + "." + member + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")"); }

		public void Call(string methodName, params object[] args) { Record(methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { Record(methodName, args); return default(ReturnType); }

		// A static object field (such as the current activity) is a handle whose calls are logged too.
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
