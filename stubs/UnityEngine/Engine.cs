// Part of the Unity engine stand-in: the player loop, messages, coroutines and scenes, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float waitUntil;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Without RealTime this follows game time from Step, where Unity's value is wall-clock
        /// time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return Engine.realTime ? (float)Engine.clock.Elapsed.TotalSeconds : time; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; }
        static Time() { timeScale = 1; fixedDeltaTime = 0.02f; }
    }

    /// <summary>
    /// The host's side of the stand-in: what Unity's player does. Scenes are registered by name as
    /// methods that create their root objects; Step runs one frame.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> sceneObjects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool creatingAsset;
        internal static bool realTime;
        internal static System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static string pendingScene;
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        /// <summary>Exceptions thrown by scripts (Unity logs them and goes on); tests read them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static string LoadedSceneName { get; private set; }
        public static int LoadedSceneIndex { get { return sceneOrder.IndexOf(LoadedSceneName); } }
        public static IEnumerable<string> SceneNames { get { return sceneOrder; } }

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }
        public static string SceneName(int index) { return sceneOrder[index]; }
        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            pendingScene = name;
        }

        /// <summary>Loads a scene at once: everything not kept with DontDestroyOnLoad goes.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("No scene " + name);
            pendingScene = null;
            foreach (var go in sceneObjects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray()) go.DestroyNow();
            LoadedSceneName = name;
            scenes[name]();
        }

        /// <summary>Destroys every object and forgets scenes' state, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in sceneObjects.Where(g => g.transform.parent == null).ToArray()) go.DestroyNow();
            sceneObjects.Clear(); destroyQueue.Clear(); delayedDestroys.Clear(); coroutines.Clear(); Exceptions.Clear();
            pendingScene = null; LoadedSceneName = null;
            Input.Clear(); PlayerPrefs.Forget(); SystemInfo.ForgetId(); Resources.Forget(); Application.Forget();
        }

        public static bool RealTime { get { return realTime; } set { realTime = value; } }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            // Time advances by the full step because timeScale is never applied, where Unity
            // scales time and deltaTime by it.
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var b in Behaviours())
                if (!b.started && b.awoken && b.isActiveAndEnabled && b.Alive) { b.started = true; var r = Message(b, "Start"); if (r is IEnumerator) StartCoroutine((MonoBehaviour)b, (IEnumerator)r, null); }
            // No FixedUpdate is sent at any point, though fixedDeltaTime can be set; Unity calls
            // it on fixed time steps before Update.
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled && b.Alive) Message(b, "Update");
            foreach (var c in coroutines.ToArray()) if (!(c.waiting is WaitForEndOfFrame)) Resume(c);
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled && b.Alive) Message(b, "LateUpdate");
            foreach (var cam in Behaviours().OfType<Camera>()) if (cam.isActiveAndEnabled) cam.RenderNow();
            foreach (var c in coroutines.ToArray()) if (c.waiting is WaitForEndOfFrame) { c.waiting = null; Resume(c); }
            foreach (var d in delayedDestroys.Where(d => d.Key <= Time.time).ToArray()) { delayedDestroys.Remove(d); destroyQueue.Add(d.Value); }
            while (destroyQueue.Count > 0)
            {
                var q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in q) o.DestroyNow();
            }
            Input.EndFrame();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        /// <summary>The application quits: every active behaviour gets OnApplicationQuit, then every object is destroyed.</summary>
        public static void Quit()
        {
            foreach (var b in Behaviours()) if (b.Alive) Message(b, "OnApplicationQuit");
            foreach (var go in sceneObjects.Where(g => g.transform.parent == null).ToArray()) go.DestroyNow();
        }

        /// <summary>The application goes to the background (true) or comes back (false): OnApplicationPause.</summary>
        public static void Pause(bool paused) { foreach (var b in Behaviours()) if (b.Alive) Message(b, "OnApplicationPause", paused, true); }

        /// <summary>Steps frames until the condition holds; false when maxFrames pass first.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 2000, float deltaTime = 1 / 30f, int sleepMs = 2)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step(deltaTime);
                if (sleepMs > 0) System.Threading.Thread.Sleep(sleepMs);
            }
            return condition();
        }

        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (var go in sceneObjects.ToArray())
                if (go.activeInHierarchy) foreach (var c in go.components.ToArray()) { var b = c as Behaviour; if (b != null) list.Add(b); }
            return list;
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = type.FullName + "." + name + "/" + args;
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethod);
            if (m == null && args == 1) m = FindMethod(type, name, 0);
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a Unity message (Awake, Start, OnDestroy...) if the behaviour has it.</summary>
        internal static object Message(Behaviour b, string name, object arg = null, bool withArg = false)
        {
            if (!(b is MonoBehaviour) && !(b is IEngineMessages)) return null;
            var m = FindMethod(b.GetType(), name, withArg ? 1 : 0);
            if (m == null) return null;
            try { return m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }
        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static bool SendTo(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!b.Alive || !b.enabled && false) continue;
                var m = FindMethod(b.GetType(), name, 1);
                if (m == null) continue;
                any = true;
                try { m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null); }
                catch (TargetInvocationException e) { Report(e.InnerException); }
            }
            return any;
        }

        internal static void Awaken(Component c)
        {
            var b = c as Behaviour;
            if (b == null || b.awoken || !c.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Message(b, "Awake");
            if (b.enabled && b.Alive && b.gameObject.activeInHierarchy) Message(b, "OnEnable");
        }

        internal static HashSet<Behaviour> ActiveBehaviours(GameObject go)
        {
            return new HashSet<Behaviour>(go.GetComponentsInChildren<Behaviour>(false).Where(b => b.awoken && b.enabled));
        }
        /// <summary>After an activation change: Awake/OnEnable what became active, OnDisable what did not stay.</summary>
        internal static void ApplyActivation(GameObject go, HashSet<Behaviour> before)
        {
            if (go.isAsset) return;
            foreach (var b in before)
                if (!b.gameObject.activeInHierarchy) { Message(b, "OnDisable"); StopCoroutines(b as MonoBehaviour); }
            foreach (var b in go.GetComponentsInChildren<Behaviour>(false))
            {
                if (!b.awoken) Awaken(b);
                else if (b.enabled && !before.Contains(b)) Message(b, "OnEnable");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (!owner.isActiveAndEnabled && !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            coroutines.Add(c);
            Resume(c);
            return c;
        }
        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && which(c)).ToArray()) { c.done = true; coroutines.Remove(c); }
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if (owner != null) StopCoroutine(owner, c => true);
        }

        static bool Ready(Coroutine c)
        {
            var w = c.waiting;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= c.waitUntil;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        static void Resume(Coroutine c)
        {
            if (c.done) return;
            if (!c.owner.Alive || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); return; }
            while (Ready(c))
            {
                c.waiting = null;
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Report(ex); c.done = true; coroutines.Remove(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); return; }
                    continue;
                }
                var cur = e.Current;
                if (cur is IEnumerator && !(cur is WWW)) { c.stack.Push((IEnumerator)cur); continue; }
                c.waiting = cur;
                if (cur is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)cur).seconds;
                return;
            }
        }

        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) parts.Insert(0, t.name);
            return string.Join("/", parts);
        }

        /// <summary>The first active object whose name or /-joined path (or its end) matches.</summary>
        public static GameObject Find(string path)
        {
            path = path.Trim('/');
            foreach (var go in sceneObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                var p = PathOf(go);
                if (go.name == path || p == path || p.EndsWith("/" + path)) return go;
            }
            return null;
        }

        public static IEnumerable<GameObject> Roots { get { return sceneObjects.Where(g => g && g.transform.parent == null).ToArray(); } }
    }

    /// <summary>Stand-in components (not MonoBehaviours) that take Unity messages.</summary>
    internal interface IEngineMessages { }
}
