using UnityEngine;
using Bravonex;

/// <summary>
/// Base of the image graphics: keeps the values pushed to it and colours its renderer with them
/// (colour alpha times fade, transition progress and window opacity).
/// </summary>
public class BravonexGraphic : BravonexBehaviour, IGraphicController
{
	Vector2 position;
	Color color = Color.white;
	float fadeOpacity = 1f;
	float transProgress = 1f;
	float windowOpacity = 1f;
	int index;

	public Vector2 Position { set { position = value; } }
	public Color Color { set { color = value; Apply(); } }
	public float FadeOpacity { set { fadeOpacity = value; Apply(); } }
	public float TransProgress { set { transProgress = value; Apply(); } }
	public float WindowOpacity { set { windowOpacity = value; Apply(); } }
	public int Index { set { index = value; } }

	void Awake()
	{
		// A graphic made on a window layer takes that layer's opacity.
		var layer = GetComponentInParent<BravonexWindowLayer>();
		if (layer != null)
		{
			windowOpacity = layer.Opacity;
		}
	}

	protected Color AppliedColor
	{
		get
		{
			var c = color;
			c.a *= fadeOpacity * transProgress * windowOpacity;
			return c;
		}
	}

	protected virtual void Apply()
	{
		var r = GetComponent<Renderer>();
		if (r != null)
		{
			r.material.color = AppliedColor;
		}
	}
}
