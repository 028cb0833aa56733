/*
 * Provides one component of type T that survives scene loads. Instance returns the registered
 * component; failing that it finds one in the scene, and failing that it creates a GameObject
 * named after T to hold a new one, then marks that object DontDestroyOnLoad. When a copy wakes or
 * is enabled, Register keeps it if none is registered yet and destroys the whole GameObject of any
 * later copy.
 */
using UnityEngine;

public class SingletonPersistent<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    // A derived class that declares its own Awake or OnEnable hides that one; the other still registers.
    private void Awake()
    {
        Register();
    }

    private void OnEnable()
    {
        Register();
    }

    private void Register()
    {
        if (instance == null)
        {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }
}
