/*
 * A layer variant that stores an opacity value. When made main, it drops its own render texture
 * and clears only depth, drawing over whatever its camera target already holds. _Texture points
 * the camera at the given texture and renders once straight away.
 */
using UnityEngine;

public class BravonexWindowLayer : BravonexLayer
{
	float opacity;
	int depth = 1;
	
	int Depth
	{
		get{ return depth;}
		set
		{
			depth = value;
			GetComponent<Camera>().depth = depth;
		}
	}

	public override float Opacity
	{
		get{ return opacity;}
		set { opacity = value;}
	}
	
	public override void Mainize()
	{
		name = Utility.MainLayerName;
		var camera = GetComponent<Camera>();
		camera.enabled = true;
		camera.clearFlags = UnityEngine.CameraClearFlags.Depth;
		
		RemoveRenderTexture();
	}
	
	public RenderTexture _Texture
	{
		set
		{
			var camera = GetComponent<Camera>();
			camera.targetTexture = value;
			camera.Render();
		}
	}
	
	protected override void OnDestroy()
	{
		GetComponent<Camera>().targetTexture = null;
		
		base.OnDestroy();
	}
}
