/*
 * Scales a transform linearly from the localScale read at Begin to a target. CancelCondition
 * checks the current scale against from or to, chosen by reverse, within 0.001 squared.
 */
using UnityEngine;

public class TweenScale : TweenBase
{
	[SerializeField]
	Vector3 from = Vector3.zero ;
	[SerializeField]
	Vector3 to = Vector3.zero ;

	public static TweenScale Begin(GameObject tweenObject, float duration, Vector3 to)
	{
		var tween = tweenObject.AddComponent<TweenScale>();
		tween.duration = duration ;
		tween.from = tweenObject.transform.localScale;
		tween.to = to ;
		return tween ;
	}
	
	protected override bool CancelCondition(bool reverse)
	{
		return (transform.localScale - (reverse ? from : to)).sqrMagnitude < 0.001f;
	}

	protected override void Finish(bool reverse)
	{
		transform.localScale = reverse ? from : to;
	}
	
	protected override void Progress(float rate)
	{
		transform.localScale = (to - from) * rate + from;
	}
}
