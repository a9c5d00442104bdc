/*
 * Rotates a transform by linearly interpolating each localEulerAngles component from the angles
 * read at Begin.
 */
using UnityEngine;

public class TweenRotation : TweenBase
{
    [SerializeField]
    Vector3 from = Vector3.zero ;
    [SerializeField]
    Vector3 to = Vector3.zero ;

    public static TweenRotation Begin(GameObject tweenObject, float duration, Vector3 to)
    {
        var tween = tweenObject.AddComponent<TweenRotation>();
        tween.duration = duration;
        tween.to = to;
        tween.from = tweenObject.transform.localEulerAngles;
        return tween;
    }

    protected override bool CancelCondition(bool reverse)
    {
        return (transform.localEulerAngles - (reverse ? from : to)).sqrMagnitude < 0.001f;
    }

    protected override void Finish(bool reverse)
    {
        transform.localEulerAngles = reverse ? from : to;
    }

    protected override void Progress(float rate)
    {
        // No wrap-around is applied, so going from 350 to 10 on one axis sweeps back through 180
        // and covers 340 degrees.
        transform.localEulerAngles = (to - from) * rate + from;
    }
}
