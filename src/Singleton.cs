/*
 * Singleton helpers. Singleton news up a plain object on first use. SingletonMono finds a
 * component in the scene, or creates a GameObject to hold one. SingletonMonoAwake also registers
 * itself in Awake, destroys duplicates and survives scene loads. ManualSingletonMono only records
 * the latest instance to run Awake.
 */
using UnityEngine;

public class Singleton<T> where T : new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}

public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            // Unity's == treats a destroyed component as null, so a destroyed instance is found
            // again or recreated.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }
}

public class SingletonMonoAwake<T> : SingletonMono<T> where T : MonoBehaviour
{
    public static bool IsInstanceValid()
    {
        return instance != null;
    }

    protected virtual void Awake()
    {
        // A second copy, such as one in a reloaded scene, destroys its whole GameObject and keeps
        // the first. Only the kept copy runs OnAwake.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this as T;
        DontDestroyOnLoad(gameObject);
        OnAwake();
    }

    public virtual void OnAwake()
    {
    }
}

public class ManualSingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last instance to wake wins. It is null until an
    /// instance wakes.
    /// </summary>
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
