/*
 * Wraps a single blend action as a merge step that needs no download and is always local. The
 * caller supplies the id. Load returns the same MergeMethod object every time. MergeMethod leaves
 * the rect unchanged and replaces the render target instead of drawing onto it.
 */
using System;

using UnityEngine;

using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	public class TextureBlending : IAssetStorategy<MergedTexture.IMergeMethod>
	{
		public class MergeMethod : MergedTexture.IMergeMethod
		{
			Action<Texture, RenderTexture> blend;

			public MergeMethod (Action<Texture, RenderTexture> blend)
			{
				this.blend = blend;
			}

			public void PreProcess ()
			{
			}

			public MergedTexture.Vector22 UpdateRect (MergedTexture.Vector22 rect)
			{
				return rect;
			}

			public RenderTexture Method (RenderTexture source, Vector2 leftTop, Vector2 rightBottom)
			{
				// The temporary matches the source's size, depth and format.
				var temp = RenderTexture.GetTemporary (source.width, source.height, source.depth, source.format);

				blend.Call (source, temp);

				// The source is released after blending, so the caller owns the returned temporary
				// and must not use source again.
				RenderTexture.ReleaseTemporary (source);

				return temp;
			}

			public void PostProcess ()
			{
			}
		}

		string identifier;

		MergeMethod blend;

		public TextureBlending (string id, MergeMethod blend)
		{
			this.identifier = id;
			this.blend = blend;
		}

		public string Id {
			get {
				return identifier;
			}
		}

		public bool IsOnLocal {
			get {
				return true;
			}
		}

		public long LoadSize (MergedTexture.IMergeMethod asset)
		{
			return 0;
		}

		public void Download (bool beforeLoading, Action callback, Action onError)
		{
			callback.Call ();
		}

		public void Load (AssetInstance<MergedTexture.IMergeMethod> instance, Action<MergedTexture.IMergeMethod> callback)
		{
			callback.Call (blend);
		}

		public void Unload (MergedTexture.IMergeMethod asset)
		{
		}
	}
}
