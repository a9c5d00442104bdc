using UnityEngine;

/// <summary>
/// Shows the texture of an offscreen layer on this image's quad.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class BravonexTransitionGraphic : BravonexGraphic
{
	BravonexLayer layer;

	public BravonexLayer Layer
	{
		get { return layer; }
		set
		{
			layer = value;
			GetComponent<Renderer>().material.mainTexture = layer == null ? null : layer.Texture;
		}
	}
}
