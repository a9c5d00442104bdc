/*
 * Cached lookup of one MonoBehaviour of type T. The cache is a weak reference, so it never keeps
 * the component alive, and Unity's null check treats a destroyed component as missing, which sends
 * the next access back to a scene search.
 */
using UnityEngine;

namespace LanmeTia
{
    public static class Singleton<T> where T : UnityEngine.MonoBehaviour
    {
        static System.WeakReference weakReference;

        public static T Instance
        {
            get
            {
                if (weakReference == null)
                {
                    weakReference = new System.WeakReference(null);
                }

                var instance = weakReference.Target as T;
                if (instance == null)
                {
                    // FindObjectOfType finds only active objects, so an inactive instance is not
                    // found.
                    instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;

                    if (instance == null)
                    {
                        // Singleton only reports the absence, then caches and returns null, so
                        // each later access searches again.
                        Debug.LogError("An instance of " + typeof(T) +
                            " is needed in the scene, but there is none.");
                    }

                    weakReference.Target = instance;
                }

                return instance;
            }
        }
    }

    public static class SingletonAutoNew<T> where T : UnityEngine.MonoBehaviour
    {
        static System.WeakReference weakReference;

        public static T Instance
        {
            get
            {
                if (weakReference == null)
                {
                    weakReference = new System.WeakReference(null);
                }

                var instance = weakReference.Target as T;
                if (instance == null)
                {
                    instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;

                    if (instance == null)
                    {
                        // When no instance is in the scene, a new game object named after the type
                        // is created to host one.
                        instance = NewInstance();
                    }

                    weakReference.Target = instance;
                }

                return instance;
            }
        }

        static T NewInstance()
        {
            var obj = new GameObject(typeof(T).Name);
            return obj.AddComponent<T>();
        }
    }
}
