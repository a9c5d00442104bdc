/*
 * Fades alpha from the current value to a target, through a CanvasGroup when present and the
 * Graphic's color otherwise; TweenBase drives the timing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TweenAlpha : TweenBase
{ 
    [SerializeField]
    private float from;

    [SerializeField]
    private float to;

    CanvasGroup canvasGroup;

    public static TweenAlpha Begin(GameObject tweenObject, float duration, float to)
    {
        var component = tweenObject.AddComponent<TweenAlpha>();
        component.duration = duration;
        // On an active object Awake runs inside AddComponent, so canvasGroup is set and the start
        // value is the current alpha.
        component.from = component.canvasGroup == null ? tweenObject.GetComponent<Graphic>().color.a: component.canvasGroup.alpha;
        component.to = to;

        return component;
    }

    public static TweenAlpha Begin(GameObject tweenObject, float duration, float to, float wait)
    {
        var component = Begin (tweenObject, duration, to);
        component.wait = wait;

        return component;
    }

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    protected override bool CancelCondition(bool reverse)
    {
        var alpha = this.canvasGroup == null ? GetComponent<Graphic>().color.a : canvasGroup.alpha;
        // Ends early once alpha equals the end point, which is from when reversed.
        return alpha == (reverse ? from : to);
    }

    protected override void Finish(bool reverse)
    {
        if (this.canvasGroup != null) {
            canvasGroup.alpha = reverse ? from : to;
        } else {
            var c = GetComponent<Graphic>().color;
            c.a = reverse ? from : to;
            GetComponent<Graphic>().color = c;
        }
    }

	
	protected override void Progress(float rate)
    {
        if (this.canvasGroup != null) {
            // E.g. from 0.2 to 1 at rate 0.5 gives 0.8 × 0.5 + 0.2 = 0.6.
            canvasGroup.alpha = (to - from) * rate + from;
        } else {
            var c = GetComponent<Graphic>().color;
            c.a = (to - from) * rate + from;
            GetComponent<Graphic>().color = c;
        }
    }
}
