/*
 * Finds components of type T on an object and its active children whose game object's name matches
 * exactly, case-sensitive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanmeTia.GameObjects 
{
    public static class Extensions
    {
        public static IEnumerable<T> GetComponentsInChildren<T>(this GameObject gameObject, string gameObjectName)
            where T : Component
        {
            // The components are gathered at once, but the name filter runs lazily each time the
            // sequence is enumerated.
            return gameObject
                .GetComponentsInChildren<T>()
                .Where(t => t.gameObject.name == gameObjectName);
        }

        public static IEnumerable<T> GetComponentsInChildren<T>(this Component component, string gameObjectName)
            where T : Component
        {
            return component
                .GetComponentsInChildren<T>()
                .Where(t => t.gameObject.name == gameObjectName);
        }
    }
}
