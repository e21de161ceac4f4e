/*
 * Gives a MonoBehaviour type one lazily created instance. The first read of singleton builds a
 * GameObject named after T and adds T; that component's Awake registers itself. Later instances
 * destroy their own GameObject, and OnDestroy clears the slot only for the registered one.
 */
using UnityEngine;
using System;

public class TSingleton<T> : MonoBehaviour
    where T : class
{
    static private T ms_Singleton;
    
    static public T singleton
    {
        get{
            // The instance returned is the one set by Awake during AddComponent. A subclass that
            // overrides Awake without calling base.Awake leaves this null.
            if (ms_Singleton == null)
            {
                GameObject go = new GameObject();
                go.AddComponent(typeof(T));
                go.name = typeof(T).Name;
            }
            
            return ms_Singleton;
        }
    }
    
    static public Boolean IsSingletonCreated
    {
        get{
            return (ms_Singleton!=null);
        }
    }         
    
    protected virtual void Awake()
    {
        if (ms_Singleton == null)
        {
            ms_Singleton = this as T;
        }
        else
        {
            // Destroys the whole GameObject, including any other components on it.
            Destroy(gameObject);
        }
    }
    
    protected virtual void OnDestroy()
    {
        // Keeps a destroyed duplicate from clearing the registered instance.
        if (ms_Singleton == this)
        {
            ms_Singleton = null;
        }
    }
}
