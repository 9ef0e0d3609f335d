// Stand-in for the Android plug-in suite's (SA) singleton pattern and its empty namespaces: one behaviour per type, made on first use and kept across scenes.
using UnityEngine;

namespace SA
{
}

namespace SA.Notifications
{
}

namespace SA.iOS.StoreKit
{
}

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject holder = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<T>();
                }
                return instance;
            }
        }
    }
}
