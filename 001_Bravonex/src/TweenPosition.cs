/*
 * Moves a RectTransform's anchoredPosition in a straight line. Begin adds a new component on every
 * call and takes the current position as from. Progress interpolates, Finish snaps to from or to,
 * and CancelCondition is true once that end is within 0.001 squared.
 */
using UnityEngine;

public class TweenPosition : TweenBase
{
    /// <summary>
    /// Protected so TweenBezierPosition can use them as its curve end points.
    /// </summary>
    [SerializeField]
    protected Vector2 from = Vector2.zero;
    [SerializeField]
    protected Vector2 to = Vector2.zero;

    public static TweenPosition Begin(GameObject tweenObject, float duration, Vector2 to)
    {
        var tween = tweenObject.AddComponent<TweenPosition>();
        tween.duration = duration;
        tween.to = to;
        tween.from = tweenObject.GetComponent<RectTransform>().anchoredPosition;
        return tween;
    }

    protected override bool CancelCondition(bool reverse)
    {
        return (GetComponent<RectTransform>().anchoredPosition - (reverse ? from : to)).sqrMagnitude < 0.001f;
    }

    protected override void Finish(bool reverse)
    {
        GetComponent<RectTransform>().anchoredPosition = reverse ? from : to;
    }

    protected override void Progress(float rate)
    {
        GetComponent<RectTransform>().anchoredPosition = (to - from) * rate + from;
    }
}
