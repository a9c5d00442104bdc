// Part of the Unity engine stand-in: the object model (objects, game objects, components, behaviours).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        /// <summary>
        /// Only a one-type constructor exists, so m_Type1 and m_Type2 stay null unless they are
        /// assigned directly. Unity also has two- and three-type constructors.
        /// </summary>
        public RequireComponent(Type t) { m_Type0 = t; }
    }

    public class UnityException : Exception
    {
        public UnityException(string m) : base(m) { }
    }

    public class Object
    {
        static int nextId = 1;
        [NonSerialized] internal int instanceId = nextId++;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return instanceId; }
        internal virtual bool Alive { get { return !destroyed; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || !a.Alive, bn = (object)b == null || !b.Alive;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return (object)o != null && o.Alive; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !Alive; }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t <= 0) Engine.destroyQueue.Add(obj);
            else Engine.delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored and assets are destroyed either way. Unity refuses to
        /// destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (obj != null) obj.DestroyNow(); }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            // Passing a child object marks its root here. Unity only accepts root objects or their
            // components and warns for any other.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone.Instantiate(original, parent); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Engine.sceneObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && c && (!(c is Behaviour) || ((Behaviour)c).enabled)) list.Add(c);
            }
            return list.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool dontDestroyOnLoad;
        [NonSerialized] bool selfActive = true;
        [NonSerialized] Transform trans;
        string tagName = "Untagged";
        /// <summary>Only the tags of the project's tag list (here Unity's built-in ones) are accepted, as in Unity.</summary>
        public string tag
        {
            get { return tagName; }
            set { if (Array.IndexOf(new[] { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" }, value) < 0) throw new UnityException("Tag: " + value + " is not defined."); tagName = value; }
        }
        public int layer;

        public GameObject(string name) : this(name, Engine.creatingAsset) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            trans = new Transform();
            Attach(trans);
            if (!asset) Engine.sceneObjects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return trans; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && !destroyed && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            var before = Engine.ActiveBehaviours(this);
            selfActive = value;
            Engine.ApplyActivation(this, before);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }
        internal void ReplaceTransform(Transform t)
        {
            var old = trans;
            t.go = this;
            t.CopyFrom(old);
            components[components.IndexOf(old)] = t;
            trans = t;
            old.destroyed = true;
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return trans;
            if (type == typeof(RectTransform))
            {
                if (trans is RectTransform) return trans;
                ReplaceTransform(new RectTransform());
                return trans;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!isAsset) Engine.Awaken(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && c.Alive) return c;
            return null;
        }
        public T GetComponent<T>() { foreach (var c in components) if (c is T && c.Alive) return (T)(object)c; return default(T); }
        public T[] GetComponents<T>() { return components.OfType<T>().Where(c => ((Component)(object)c).Alive).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components) if (type.IsInstanceOfType(c) && c.Alive) list.Add(c);
            foreach (var child in go.trans.children.ToArray()) Collect(child.gameObject, type, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = trans; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var go in GetComponentsInChildren<Transform>().Select(t => t.gameObject).ToArray())
                any |= Engine.SendTo(go, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.sceneObjects.ToArray())
                if (go && go.activeInHierarchy && (go.name == name || Engine.PathOf(go).EndsWith("/" + name.TrimStart('/')))) return go;
            return null;
        }
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // Every primitive gets a MeshCollider here. Unity picks the collider by shape, such as
            // a BoxCollider for a cube or a SphereCollider for a sphere.
            go.AddComponent<MeshCollider>();
            return go;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            var wasActive = activeInHierarchy;
            foreach (var child in trans.children.ToArray()) child.gameObject.DestroyNow();
            // As in Unity, every component still sees its siblings in OnDestroy.
            var all = components.ToArray();
            foreach (var c in all) c.DestroyComponent(wasActive, false);
            foreach (var c in all) c.destroyed = true;
            destroyed = true;
            if (trans.parent != null) trans.parent.children.Remove(trans);
            Engine.sceneObjects.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }
        internal override bool Alive { get { return !destroyed && go != null && !go.destroyed; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return go.GetComponentsInParent<T>(); }

        internal override void DestroyNow()
        {
            if (destroyed || go == null) return;
            // Destroying a Transform destroys its whole game object here, while Unity refuses to
            // destroy a Transform and logs an error.
            if (this is Transform) { go.DestroyNow(); return; }
            // No RequireComponent check is made, so a component that another one needs is still
            // removed. Unity refuses such a removal.
            DestroyComponent(go.activeInHierarchy);
            go.components.Remove(this);
        }
        internal void DestroyComponent(bool wasActive, bool mark = true)
        {
            if (destroyed) return;
            var b = this as Behaviour;
            if (b != null)
            {
                if (wasActive && b.enabled && b.awoken) Engine.Message(b, "OnDisable");
                Engine.StopCoroutines(b as MonoBehaviour);
                if (b.awoken) Engine.Message(b, "OnDestroy");
            }
            destroyed = mark || destroyed;
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, started;
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (awoken && go != null && go.activeInHierarchy && !destroyed)
                {
                    if (value) Engine.Message(this, "OnEnable");
                    else { Engine.Message(this, "OnDisable"); }
                }
            }
        }
        public bool isActiveAndEnabled { get { return enabled && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, c => c.routine == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here. Unity's CreateInstance also calls Awake and OnEnable on
        /// the new instance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }
}
