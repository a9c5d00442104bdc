using UnityEngine;
using Bravonex;

/// <summary>
/// Draws one sprite through a SpriteRenderer.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class BravonexTransitionSprite : BravonexGraphic, ISpriteGraphicController
{
	public Sprite Sprite
	{
		set { GetComponent<SpriteRenderer>().sprite = value; }
	}

	protected override void Apply()
	{
		GetComponent<SpriteRenderer>().color = AppliedColor;
	}
}
