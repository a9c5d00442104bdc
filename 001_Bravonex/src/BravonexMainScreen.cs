/*
 * Shows a texture on a mesh and cross-fades to a back texture through the "_BackTex" and
 * "_TransitionTime" shader properties.
 */
using UnityEngine;
using Bravonex;
using Bravonex.Helper;

[RequireComponent(typeof(MeshRenderer))]
public class BravonexMainScreen : BravonexBehaviour, Prefabable
{
	public Material Material
	{
		get { return GetComponent<Renderer>().material; }
		set
		{
			// The current main texture is carried over to the new material, so swapping materials
			// keeps the image.
			var tex = GetComponent<Renderer>().material.mainTexture;
			GetComponent<Renderer>().material = value;
			GetComponent<Renderer>().material.mainTexture = tex;
		}
	}

	public void InitMainTexture(Texture tex, Vector2 size)
	{
		MainTexture = tex;
		transform.AssignScale(size / Utility.PixelsToUnits);
	}

	Texture MainTexture
	{
		set
		{
			Material.mainTexture = value;
			// The renderer is disabled in Awake and first turned on here, so nothing draws until a
			// texture is set.
			GetComponent<Renderer>().enabled = true;
		}
	}

	public Texture BackTexture
	{
		private get
		{
			return Material.GetTexture("_BackTex");
		}
		set
		{
			Material.SetTexture("_BackTex", value);
		}
	}

	public float TransitionTime
	{
		set
		{
			Material.SetFloat("_TransitionTime", value);
		}
	}


	public void OnEnd()
	{
		// The back texture becomes the main one and the transition amount returns to 0, ready for
		// the next transition.
		MainTexture = BackTexture;
		TransitionTime = 0;
		Init();
	}

	void Init()
	{
		GetComponent<Renderer>().material.shader = Shader.Find("Bravonex/Sprite");
		GetComponent<Renderer>().material.color = Color.white;
	}

	void Awake()
	{
		Init();
		GetComponent<Renderer>().enabled = false;
	}


	public void OnCreate()
	{
		gameObject.layer = ImageManager.ImageLayer;
		var mr = GetComponent<MeshRenderer>();
		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mr.receiveShadows = false;
		mr.useLightProbes = false;
		Destroy(GetComponent<MeshCollider>());
	}
}
