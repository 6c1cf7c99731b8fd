/*
 * Provides the same find-or-create singleton as the plain version, but the base class is
 * Photon.MonoBehaviour and T is constrained only to Photon.MonoBehaviour rather than to the
 * subclass itself. Instance caches the first T found in the scene, else one found by name, from a
 * Resources prefab named through PrefabAttribute, or on a new object. It marks that object to
 * survive scene loads unless SceneLoadShouldDestroyInstance is present. Static state is kept
 * separately for each T.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Inherit from this base class to create a singleton.
/// e.g. public class MyClassName : Singleton<MyClassName> {}
/// </summary>
public abstract class GameEngineSingletonPhoton<T> : Photon.MonoBehaviour where T : Photon.MonoBehaviour
{
	private static T _instance;
	private static bool quitting = false;

	public static bool IsAwake
	{
		get {	return (_instance != null);	}
	}

	/// <summary>
	/// Access singleton instance through this propriety.
	/// </summary>
	public static T Instance
	{
		get
		{
			Type t = typeof(T);

			if (_instance == null) 
			{
				// After OnApplicationQuit, an access with nothing cached returns null, so shutdown
				// code must check the result.
				if (quitting)
				{
					Debug.LogWarning("GameEngineSingletonPhoton: requested Instance while terminating " + t);
					return null;
				}

				_instance = (T) FindObjectOfType(t);

				if (_instance == null) 
				{
					string t_s=t.ToString();
					GameObject obj=GameObject.Find(t_s);
					if(obj==null)
					{
						obj=GameObject.Find(t_s+"(Clone)");
					}
					if(obj==null)
					{
						if(IsPrefabAttributeDefined(t))
						{
							string res_name=GetPrefabAttributeName(t);
							try
							{
								// Loads the prefab from the attribute's Name, or from the type
								// name when Name is empty; any failure falls through to creating a
								// bare object.
								obj=(res_name==string.Empty)?(GameObject)Instantiate(Resources.Load(t_s, typeof(GameObject)), Vector3.zero, Quaternion.identity)
											           :(GameObject)Instantiate(Resources.Load(res_name, typeof(GameObject)), Vector3.zero, Quaternion.identity);
							}
							catch(Exception)
							{								
							}
						}
						if(obj==null)
						{
							obj=new GameObject();
							obj.name=t_s;
						}
					}

					_instance = obj.GetComponent<T>();
					if (_instance == null)
						_instance = obj.AddComponent<T> ();
				}
				else
				{
					// More than one loaded T throws, after the first one found has been cached.
					int num = FindObjectsOfType(t).Length;
					if (num > 1)
					{
						Debug.LogError("GameEngineSingletonPhoton: there are " + num.ToString() + " of " + t.Name);
						throw new Exception("GameEngineSingletonPhoton:Too many (" + num.ToString() + ") prefab singletons of type: " + t.Name);
					}
				}

				if(!IsSceneLoadShouldDestroyInstanceAttributeDefined(t))
					DontDestroyOnLoad (_instance.gameObject);
			}

			return _instance;
		}
	}
	
	void OnApplicationQuit()
	{
		quitting = true;
	}
							
	/// <summary>
	/// Call this methods to initialized the singleton
	/// </summary>
	public static void Initialize()
	{
		// Reading Instance forces the search or creation now rather than on first use.
		object o = Instance;
	}

	//utility function - this can be called to 
	//get Visual Studio to stop telling me the instance isn't used.
	public void DummyWarning()
	{
		//no code
	}

	public static bool Instantiated()
	{
		return (_instance != null);
	}

	private static bool IsSceneLoadShouldDestroyInstanceAttributeDefined(Type type)
	{
		return Attribute.IsDefined(type, typeof(SceneLoadShouldDestroyInstance));
	}

	private static bool IsPrefabAttributeDefined(Type type)
	{
		return Attribute.IsDefined (type, typeof(PrefabAttribute));
	}

	private static string GetPrefabAttributeName(Type type)
	{
		PrefabAttribute prefabAttribute = (PrefabAttribute)Attribute.GetCustomAttribute(type, typeof(PrefabAttribute));
		return (prefabAttribute != null) ? prefabAttribute.Name : String.Empty;
	}
}
