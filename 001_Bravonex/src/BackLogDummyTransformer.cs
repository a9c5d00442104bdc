/*
 * Acts as an invisible drag target. Each frame, OnScroll receives how far it moved since the
 * previous frame. Whenever an unfixed edge comes within 2500 units, it grows by 1250 on that side,
 * so dragging never reaches an end until FixEdge pins that side.
 */
using System;
using UnityEngine;

public class BackLogDummyTransformer : MonoBehaviour
{
	private RectTransform rectTransform;

	private bool upperEdgeFixed;

	private bool downerEdgeFixed;

	private Vector2 previousAnchoredPosition;

	public Action<Vector2> OnScroll = delegate
	{
	};

	private void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(0f, 5000f);
		previousAnchoredPosition = rectTransform.anchoredPosition;
	}

	private void Stretch(float up, float down)
	{
		float heightBelowPivot = rectTransform.rect.height * rectTransform.pivot.y;
		Vector2 sizeDelta = rectTransform.sizeDelta;
		sizeDelta.y += up + down;
		rectTransform.sizeDelta = sizeDelta;
		// The pivot is recomputed so the side that is not grown stays put. For example, height
		// 5000 with pivot 0.5 puts 2500 below the pivot; adding 1250 below gives pivot 3750/6250 =
		// 0.6, so the top is unchanged and the bottom moves down 1250.
		rectTransform.pivot = new Vector2(0.5f, (heightBelowPivot + down) / sizeDelta.y);
	}

	/// <summary>
	/// Each side can be fixed only once, and later calls for that side do nothing. The stretch
	/// equals the gap between the current edge and the given one, so a negative gap shrinks that
	/// side back to the requested edge.
	/// </summary>
	public void FixEdge(bool isUpperSide, float edgeInParentTransform)
	{
		if ((isUpperSide && !upperEdgeFixed) || (!isUpperSide && !downerEdgeFixed))
		{
			if (isUpperSide)
			{
				Stretch(edgeInParentTransform - rectTransform.Edges().top, 0f);
				upperEdgeFixed = true;
			}
			else
			{
				Stretch(0f, 0f - edgeInParentTransform + rectTransform.Edges().bottom);
				downerEdgeFixed = true;
			}
		}
	}

	private void Update()
	{
		Vector2 anchoredPosition = rectTransform.anchoredPosition;
		OnScroll(anchoredPosition - previousAnchoredPosition);
		previousAnchoredPosition = anchoredPosition;
		if (!upperEdgeFixed && rectTransform.Edges().top < 2500f)
		{
			Stretch(1250f, 0f);
		}
		if (!downerEdgeFixed && rectTransform.Edges().bottom > -2500f)
		{
			Stretch(0f, 1250f);
		}
	}
}
