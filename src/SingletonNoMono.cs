/*
 * Provides one shared T per type, built on first access with T's parameterless constructor. The
 * lock stops two concurrent first reads from each creating one.
 */
using UnityEngine;

public class SingletonNoMono<T> where T:new()
{
	private static T mInstance = default(T);  
  
    private static object _lock = new object();  
    public static T Instance  
    {  
        get  
        {  
            lock (_lock)  
            {  
                if (mInstance == null)  
                {  
                    mInstance = new T();  
                }  
            }  
  
            return mInstance;  
        }  
    }  
   
}
