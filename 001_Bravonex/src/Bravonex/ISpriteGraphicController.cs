/*
 * Extends IGraphicController with a write-only Sprite property.
 */
using UnityEngine;

namespace Bravonex
{
	public interface ISpriteGraphicController : IGraphicController
	{
		Sprite Sprite { set; }
	}
}
