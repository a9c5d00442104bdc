/*
 * Finds the scene's instance of a MonoBehaviour type on demand, caching it through a weak
 * reference so the cache does not keep the object alive.
 */
using System;
using UnityEngine;

public static class Singleton<T> where T : MonoBehaviour {
    static System.WeakReference weakReference;

    public static T Instance {
        get {
            if(weakReference == null)
                weakReference = new WeakReference(null);

            T result = weakReference.Target as T;
            // T derives from UnityEngine.Object, so a destroyed instance also compares equal to
            // null here and triggers a fresh search. When no instance exists, an error is logged
            // and null is returned and cached.
            if(result == null) {
                result = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;

                if(result == null) {
                    Debug.LogError("An instance of " + typeof(T) + " is needed in the scene, but there is none.");
                }

                weakReference.Target = result;
            }

            return result;
        }
    }
}
