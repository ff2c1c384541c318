/*
 * Gives one lazily found or created instance per component type T, since each closed generic type
 * has its own static fields. A missing instance is created on a new GameObject that is kept across
 * scene loads. After OnApplicationQuit, every lookup returns null, so no object is created during
 * shutdown.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;

    private static object _lock = new object();

    private static bool applicationIsQuitting = false;

    public static T Instance {
        get {
            if (applicationIsQuitting) {
                return null;
            }

            lock (_lock) {
                if (_instance == null) {
                    _instance = (T) FindObjectOfType (typeof(T));

                    // With several instances in the scene, the first one found is returned as it
                    // is.
                    if (FindObjectsOfType (typeof(T)).Length > 1) {
                        return _instance;
                    }

                    if (_instance == null) {
                        GameObject singleton = new GameObject ();
                        _instance = singleton.AddComponent<T> ();
                        singleton.name = "(singleton) " + typeof(T).ToString ();

                        DontDestroyOnLoad (singleton);
                    }
                }
                return _instance;
            }
        }
    }

    public void OnApplicationQuit () {
        applicationIsQuitting = true;
    }
}
