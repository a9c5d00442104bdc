/*
 * Declares a laid-out text fragment with a measured size, a line count and an offset; Show reveals
 * it step by step, while ShowImmediate shows it at once.
 */
using Bravonex.Helper;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Bravonex {
	public interface ITextString
	{
		float Width { get; }
		float Height { get; }
		int Line { get; }
		Vector2 Offset { get; set; }
		TextAnchor Anchor { set; }

		IEnumerable<ActionBehaviour> Show ();
		void ShowImmediate ();
	}
}
