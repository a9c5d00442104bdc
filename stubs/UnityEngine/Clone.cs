// Part of the Unity engine stand-in: Instantiate (cloning a game object tree with its serialized fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Clone
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (go == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var root = CloneTree(go, map);
            root.name = go.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, false);
            Activate(root);
            return original is GameObject ? (Object)root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, true);
            map[src] = dst;
            dst.tag = src.tag; dst.layer = src.layer;
            if (!src.activeSelf) dst.SetActive(false);
            foreach (var c in src.components)
            {
                if (!c.Alive) continue;
                Component n;
                if (c is Transform)
                {
                    if (c is RectTransform) dst.AddComponent(typeof(RectTransform));
                    n = dst.transform;
                }
                else
                {
                    n = (Component)Activator.CreateInstance(c.GetType(), true);
                    dst.Attach(n);
                }
                map[c] = n;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentT = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            return dst;
        }

        static void Activate(GameObject root)
        {
            foreach (var t in root.GetComponentsInChildren<Transform>(true))
            {
                var go = t.gameObject;
                go.isAsset = false;
                Engine.sceneObjects.Add(go);
            }
            foreach (var t in root.GetComponentsInChildren<Transform>(true))
                foreach (var c in t.gameObject.components.ToArray()) Engine.Awaken(c);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!engine && !Serializable(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Object) { object m; return map.TryGetValue(v, out m) ? m : v; }
            if (v is UnityEventBase) return ((UnityEventBase)v).CloneWith(o => { object m; return o != null && map.TryGetValue(o, out m) ? (Object)m : o; });
            if (v is Array)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) n.Add(CopyValue(e, map));
                return n;
            }
            // A Dictionary field, which passes Serializable because Dictionary carries
            // SerializableAttribute, ends up as one instance shared by original and clone, where
            // Unity does not serialize dictionaries and leaves the clone its own initialized one.
            if (v is Delegate || v is IDictionary || t.Assembly == typeof(Object).Assembly && !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            // The copy takes the value's runtime type, so a derived instance stays derived,
            // whereas Unity's serializer rebuilds such a field by its declared type.
            var copy = Activator.CreateInstance(t, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
