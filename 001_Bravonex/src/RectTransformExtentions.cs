/*
 * Computes a RectTransform's edges from its anchored position, size and pivot, in the same
 * coordinates as anchoredPosition.
 */
using UnityEngine;

	public static class RectTransformExtentions
	{
		public static Positions Edges(this RectTransform rectTransform)
		{
			var e = new Positions();
			// Example: y 100, height 50, pivot 0.5 give bottom 75 and top 125.
			e.bottom = rectTransform.anchoredPosition.y - rectTransform.rect.height * rectTransform.pivot.y;
			e.top = e.bottom + rectTransform.rect.height;
			e.left = rectTransform.anchoredPosition.x - rectTransform.rect.width * rectTransform.pivot.x;
			e.right = e.left + rectTransform.rect.width;

			return e;
		}
	}
