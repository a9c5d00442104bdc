/*
 * Decides what a press on the novel does. A one-time override (set by a menu while it is open)
 * takes the next press instead of the novel and is then cleared; otherwise a press stops skipping or
 * auto play, or else advances the novel. Presses come from the scene's OnPressListener. Whenever the
 * message window is hidden or shown again, OnMessageWindowHide tells so (true when hidden).
 */
using System;
using System.Collections;
using UnityEngine;

public class NovelProceedingGatekeeper : MonoBehaviour
{
    static NovelProceedingGatekeeper instance;

    public static NovelProceedingGatekeeper Instance {
        get {
            return instance;
        }
    }

    public event Action<bool> OnMessageWindowHide = delegate { };

    Action onceOnPress;
    bool windowHidden;

    /// <summary>
    /// Runs on the next press instead of the novel, once.
    /// </summary>
    public Action OnceOnPressOverride {
        set {
            onceOnPress = value;
        }
    }

    void Awake()
    {
        instance = this;
    }

    IEnumerator Start()
    {
        while (NovelController.Instance.Novel == null) {
            yield return null;
        }
        OnPressListener.Instance.onPress += OnPress;
    }

    void OnDestroy()
    {
        if (OnPressListener.Instance != null) {
            OnPressListener.Instance.onPress -= OnPress;
        }
    }

    void Update()
    {
        var novel = NovelController.Instance.Novel;
        // A loading novel has no message window until its state is restored.
        if (novel == null || novel.WindowSet.MainLayer() == null) {
            return;
        }
        var hidden = !novel.WindowVisible;
        if (hidden != windowHidden) {
            windowHidden = hidden;
            OnMessageWindowHide(hidden);
        }
    }

    public void RemoveOncePress()
    {
        onceOnPress = null;
    }

    public void OnPress()
    {
        if (onceOnPress != null) {
            var action = onceOnPress;
            onceOnPress = null;
            action();
            return;
        }
        var novel = NovelController.Instance.Novel;
        if (novel.IsSkipping) {
            novel.StopSkip();
        }
        else if (novel.IsAutoPlaying) {
            novel.StopAuto();
        }
        // Presses do not advance while the backlog holds the novel.
        else if (novel.MainThread.Backlog == null) {
            novel.Next();
        }
    }

    /// <summary>
    /// Lets the novel play on after a panel that stopped it.
    /// </summary>
    public void Resume()
    {
        NovelController.Instance.StartReading();
    }
}
