/*
 * Resizes a RectTransform by linearly interpolating sizeDelta from its value at Begin to a target
 * size.
 */
using UnityEngine;

public class TweenSizeDelta : TweenBase
{
    [SerializeField]
    Vector2 from = Vector2.zero;
    [SerializeField]
    Vector2 to = Vector2.zero;

    public static TweenSizeDelta Begin(GameObject tweenObject, float duration, Vector2 to)
    {
        var tween = tweenObject.AddComponent<TweenSizeDelta>();
        tween.duration = duration;
        tween.to = to;
        tween.from = tweenObject.GetComponent<RectTransform>().sizeDelta;
        return tween;
    }

    protected override bool CancelCondition(bool reverse)
    {
        // Uses the plain magnitude, not the squared one used by the other tweens, so the tolerance
        // is a distance of 0.001.
        return (GetComponent<RectTransform>().sizeDelta - (reverse ? from : to)).magnitude < 0.001f;
    }

    protected override void Finish(bool reverse)
    {
        GetComponent<RectTransform>().sizeDelta = reverse ? from : to;
    }

    protected override void Progress(float rate)
    {
        GetComponent<RectTransform>().sizeDelta = (to - from) * rate + from;
    }
}
