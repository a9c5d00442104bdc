/*
 * Times a tween from when it is enabled, after a wait, and hands eased progress to subclasses; on
 * finish it snaps to the end, calls OnFinish and disables itself.
 */
using System;
using UnityEngine;

public abstract class TweenBase : MonoBehaviour
{
    [SerializeField]
    protected float duration;

    [SerializeField]
    protected float wait;

    public int tag;
    
    public AnimationCurve curve;

    DateTime startingDate;
    bool isReverse;

    public Action OnFinish;
    protected abstract bool CancelCondition(bool reverse);

    protected void OnEnable()
    {
        startingDate = System.DateTime.Now;
    }

    public void StartReverse()
    {
        Finish(false);
        isReverse = true;
        // This restarts the clock through OnEnable only if the tween had been disabled.
        this.enabled = true;
    }

    protected abstract void Finish(bool reverse);
    protected abstract void Progress(float rate);

    void Update()
    {
        if (System.DateTime.Now < startingDate) return;

        // Wall-clock time, so Time.timeScale has no effect. E.g. wait 0.5, duration 2: 1.5 s after
        // enabling, time is 1 and rate 0.5.
        var time = (float)((DateTime.Now - startingDate).TotalSeconds - wait);

        if (time < 0) return;

        if (time > duration|| CancelCondition (isReverse))
        {
            Finish(isReverse);
            if (OnFinish != null) {
                OnFinish ();
            }

            this.enabled = false;

            isReverse = false;
        }
        else
        {
            Progress(CurveValue(isReverse ? 1- time/duration : time/duration));
        }
    }

    float CurveValue(float timeRate)
    {
        if (curve == null) return timeRate;

        return curve.Evaluate(timeRate);
    }
}
