/*
 * Persistent scene object that turns Unity's per-frame, pause, resume and quit callbacks into C#
 * events, passing "update", "pause", "resume" or "quit" as the event args through the implicit
 * conversion. Instance finds or creates the single dispatcher, and RunInMainThread hooks onUpdate
 * to drain its queue.
 */
using UnityEngine;
using System.Reflection;
using LanmeTia;
using LanmeTia.Reflection;

public class LanmeTiaEventDispatcher : MonoBehaviour, ILanmeTiaEventDispatcher
{
    public event CustomEventHandler<string> onPause;
    public event CustomEventHandler<string> onQuit;
    public event CustomEventHandler<string> onResume;
    public event CustomEventHandler<string> onUpdate;

    public void DispatchEvent(string eventName, params object[] args)
    {
        // A field-like event has no raise method, so its delegate is read from the field of its name.
        var handler = (System.Delegate)this.LUGetType().GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);
        if (handler != null)
        {
            handler.DynamicInvoke(args);
        }
    }

    public static LanmeTiaEventDispatcher Instance
    {
        get
        {
            return SingletonAutoNew<LanmeTiaEventDispatcher>.Instance;
        }
    }

    void Awake()
    {
        // Keeps the dispatcher alive across scene loads so subscribers keep receiving events.
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        if (onUpdate != null)
        {
            onUpdate(this, "update");
        }
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            if (onPause != null)
            {
                onPause(this, "pause");
            }
        }
        else
        {
            if (onResume != null)
            {
                onResume(this, "resume");
            }
        }
    }

    void OnApplicationQuit()
    {
        if (onQuit != null)
        {
            onQuit(this, "quit");
        }
    }
}
