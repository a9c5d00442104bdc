/*
 * Builds easing functions over 0..1.
 */
using System;
using UnityEngine;

namespace Bravonex.Helper
{

public static class EasingBuilder
{
	public static Func<float, float> Linear()
	{
		return x => x;
	}

	/// <summary>
	/// A quadratic Bezier curve from (0,0) to (1,1) with slope x0grad at the start and x1grad at
	/// the end; Parabolic(0, 2) hits the linear-parameter case and gives x².
	/// </summary>
	public static Func<float, float> Parabolic(float x0grad, float x1grad)
	{
		float xc = (x1grad - 1f) / (x1grad - x0grad);
		float yc = xc * x0grad;

		if (Mathf.Approximately(xc, 0.5f))
			return x => 2f * (1f - x) * x * yc + x * x;

		return x =>
		{
			var t = (Mathf.Sqrt(xc * xc + (1f - 2f * xc) * x) - xc) / (1f - 2f * xc);
			return 2f * (1f - t) * t * yc + t * t;
		};
	}
}

} // / namespace Bravonex.Helper
