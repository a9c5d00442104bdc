/*
 * Declares a holder of a RenderTexture that can be removed.
 */
using UnityEngine;

namespace Bravonex.Helper
{
	public interface IRenderTextureWrapper
	{
		RenderTexture Texture { get; }
		void Remove();
	}
}
