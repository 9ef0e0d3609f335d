using UnityEngine;

/// <summary>
/// Component singleton: Instance is the active T in the loaded scenes, or a new GameObject named
/// after T holding one when there is none.
/// </summary>
public class SSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                if (_instance == null)
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return _instance;
        }
    }
}
