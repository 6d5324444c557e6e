/*
 * Lazily provides one instance of T, found in the scene or created on a new GameObject. It marks
 * that object DontDestroyOnLoad, so later scene loads leave the instance in place.
 */
using UnityEngine;

public class UnitySingleton<T> : MonoBehaviour where T:MonoBehaviour {

    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<T>();


                if (_instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).ToString());
                    _instance = obj.AddComponent<T>();
                }
                // Runs only when the cache was empty, and applies to both a found instance and a
                // created one.
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

}
