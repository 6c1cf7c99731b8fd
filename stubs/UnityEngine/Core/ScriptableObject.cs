// Stand-in for the Unity engine: ScriptableObject (data assets).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)PlayerLoop.NewScriptable(type);
		public static ScriptableObject CreateInstance(string className) => CreateInstance(Resources.FindType(className));
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}
}
