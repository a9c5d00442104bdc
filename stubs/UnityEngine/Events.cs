// Part of the Unity engine stand-in: UnityEvent (runtime listeners and the persistent calls a view sets).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        internal List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>>();
        internal List<object> persistentArgs = new List<object>();
        protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() { listeners.Clear(); }
        internal void AddPersistent(Object target, string method, object arg) { persistent.Add(new KeyValuePair<Object, string>(target, method)); persistentArgs.Add(arg); }
        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var c = (UnityEventBase)Activator.CreateInstance(GetType());
            c.persistent = persistent.Select(p => new KeyValuePair<Object, string>(remap(p.Key), p.Value)).ToList();
            c.persistentArgs = persistentArgs.Select(a => a is Object ? remap((Object)a) : a).ToList();
            return c;
        }
        protected void InvokeAll(object[] args)
        {
            for (int i = 0; i < persistent.Count; i++)
            {
                var p = persistent[i];
                if (!p.Key) continue;
                // A call set in a view carries its own argument (an object or a value), as Unity's persistent calls do.
                var callArgs = persistentArgs[i] != null ? new[] { persistentArgs[i] } : args;
                var m = p.Key.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == p.Value && x.GetParameters().Length == callArgs.Length)
                    ?? p.Key.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == p.Value && x.GetParameters().Length == 0);
                if (m == null) throw new MissingMethodException(p.Key.GetType().Name, p.Value);
                try { m.Invoke(p.Key, m.GetParameters().Length == 0 ? null : callArgs); }
                catch (TargetInvocationException e) { Engine.Report(e.InnerException); }
            }
            foreach (var d in listeners.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Engine.Report(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
