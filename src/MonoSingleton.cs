/*
 * Gives each subclass T one shared instance. The getter first searches the scene; if none is
 * found, it builds a GameObject holding T and calls Init. Awake lets the first awakened object
 * claim the slot and keep it across scene loads.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T:MonoSingleton<T>
{
    private static T m_Instance = null;
    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(T)) as T;
                if (m_Instance == null)
                {
                    GameObject go = new GameObject("Singleton of " + typeof(T).ToString(), typeof(T));
                    m_Instance = go.GetComponent<T>();
                    // Init runs only for an instance the getter creates, not for one placed in a
                    // scene.
                    m_Instance.Init();
                }
            }
            return m_Instance;
        }
    }

    void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this as T;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    public virtual void Init()
    {
    }

    void OnApplicationQuit()
    {
        m_Instance = null;
    }
}
