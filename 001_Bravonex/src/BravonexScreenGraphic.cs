using UnityEngine;

/// <summary>
/// Shows the main layer of a screen image, blending towards a back texture while TransitionTime
/// runs from 0 to 1.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class BravonexScreenGraphic : BravonexGraphic
{
	BravonexLayer mainLayer;

	Material Material { get { return GetComponent<Renderer>().material; } }

	public BravonexLayer MainLayer
	{
		get { return mainLayer; }
		set
		{
			mainLayer = value;
			Material.mainTexture = mainLayer == null ? null : mainLayer.Texture;
		}
	}

	public float TransitionTime
	{
		set { Material.SetFloat("_TransitionTime", value); }
	}

	public Texture BackTexture
	{
		set { Material.SetTexture("_BackTex", value); }
	}

	/// <summary>
	/// The layer blended in becomes the main one.
	/// </summary>
	public void Swap(BravonexLayer layer)
	{
		MainLayer = layer;
		BackTexture = null;
	}
}
