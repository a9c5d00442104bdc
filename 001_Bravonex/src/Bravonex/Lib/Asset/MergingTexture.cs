/*
 * Turns a loaded texture into a merge step that draws it at a fixed pixel coordinate. Load creates
 * an instance of the texture factory, registers it as a dependency, and hands a MergeMethod to the
 * callback once the texture arrives. MergeMethod grows the merged bounding rect to cover its
 * texture and switches the texture to point filtering in PreProcess, restoring it in PostProcess.
 * It blits the texture into the shared render target through one material shared by every
 * instance, and it leaves the target unchanged when the shader is unsupported.
 */
using System;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	public class MergingTexture : IAssetStorategy<MergedTexture.IMergeMethod>
	{
		public MergingTexture (IAssetStorategy<Texture2D> storategy, Vector2 coord)
		{
			textureFactory = BravonexAssetCache.Instance.CreateFactoryByStorategy (storategy);
			this.coord = coord;

			// The coordinates are cast to int, so (12.7, 3) gives "MergingTexture:(12,3)-" plus
			// the texture id, and coordinates that differ only by a fraction share an id.
			id = string.Format ("MergingTexture:({0:d},{1:d})-{2:s}", (int)coord.x, (int)coord.y, textureFactory.Id);
		}

		AssetFactory<Texture2D> textureFactory;
		Vector2 coord;

		string id;
		public string Id {
			get {
				return id;
			}
		}

		public bool IsOnLocal {
			get {
				return textureFactory.IsOnLocal;
			}
		}

		public long LoadSize (MergedTexture.IMergeMethod asset)
		{
			return 0;
		}

		public void Download (bool beforeLoading, Action callback, Action onError)
		{
			textureFactory.Download (beforeLoading, callback, onError);
		}

		public void Load (AssetInstance<MergedTexture.IMergeMethod> instance, Action<MergedTexture.IMergeMethod> callback)
		{
			AssetInstance<Texture2D> dep = textureFactory.Create ();
			// The texture instance is registered as a dependency of the merge instance before the
			// load callback is attached.
			instance.DependsOn (dep);

			dep.AddLoadCallback (tex => callback.Call (new MergeMethod (tex, coord)));
		}

		public void Unload (MergedTexture.IMergeMethod asset)
		{
		}

		public class MergeMethod : MergedTexture.IMergeMethod
		{
			Texture2D texture;
			Vector2 coord;
			Vector2 size;
			FilterMode filterMode;

			public MergeMethod (Texture2D texture, Vector2 coord)
			{
				this.texture = texture;
				this.coord = coord;
				this.size = new Vector2 ((float)texture.width, (float)texture.height);
				// The original filter mode is saved here so that PostProcess can put it back after
				// PreProcess forces Point.
				filterMode = texture.filterMode;
			}

			/// <summary>
			/// Both fields are static, so the shader lookup and the unsupported flag are shared by
			/// every MergeMethod.
			/// </summary>
			static bool isNotSupported = false;
			static Material material = null;

			public void PreProcess ()
			{
				texture.filterMode = FilterMode.Point;
			}

			/// <summary>
			/// Widens rect to include this texture's box: with coord (10,20) and size (64,32) the
			/// box is (10,20)-(74,52), so the rect (0,0)-(50,50) becomes (0,0)-(74,52).
			/// </summary>
			public MergedTexture.Vector22 UpdateRect (MergedTexture.Vector22 rect)
			{
				Vector2 ltp = coord;
				Vector2 rbp = coord + size;

				rect.leftTop.x = Mathf.Min (rect.leftTop.x, ltp.x);
				rect.leftTop.y = Mathf.Min (rect.leftTop.y, ltp.y);
				rect.rightBottom.x = Mathf.Max (rect.rightBottom.x, rbp.x);
				rect.rightBottom.y = Mathf.Max (rect.rightBottom.y, rbp.y);

				return rect;
			}

			public RenderTexture Method (RenderTexture source, Vector2 leftTop, Vector2 rightBottom)
			{
				LoadShader ();

				if (isNotSupported) {
					return source;
				}

				Vector2 screenSize = rightBottom - leftTop;

				// The centre is taken relative to leftTop, and y is flipped to bottom-up UV: with
				// leftTop (0,0), rightBottom (128,128), coord (10,20) and size (64,32), _Rect is
				// (0.328, 0.719, 0.5, 0.25).
				Vector2 center = coord + size * 0.5f - leftTop;

				Vector4 rect = new Vector4 (
					center.x / screenSize.x,
					1f - center.y / screenSize.y,
					size.x / screenSize.x,
					size.y / screenSize.y);

				material.SetVector ("_Rect", rect);
				// Draws into source itself, so the same render texture is returned.
				Graphics.Blit (texture, source, material);
					
				return source;
			}

			public void PostProcess ()
			{
				texture.filterMode = filterMode;
			}

			static void LoadShader ()
			{
				if (material != null || isNotSupported)
					return;

				var shader = Shader.Find ("Bravonex/Lib/Asset/Merge");
				if (shader == null) {
					// This throws on each call while the shader is missing, because neither the
					// material nor the flag gets set.
					throw new Exception ("No shader: Bravonex/Lib/Asset/Merge");
				}
				if (shader.isSupported) {
					material = new Material (shader);
				} else {
					isNotSupported = true;
				}
			}
		}
	}
}
