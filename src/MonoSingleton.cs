using UnityEngine;

/// <summary>
/// Base of a MonoBehaviour that lives once for the whole run: Instance is the one a scene holds
/// (registered in Awake or found), else a new object named after the type, kept across scenes.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            if (instance == null)
            {
                var obj = new GameObject(typeof(T).Name);
                instance = obj.AddComponent<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
