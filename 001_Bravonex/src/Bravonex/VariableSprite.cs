/*
 * Pairs a texture with a sprite whose rect matches that texture's size, while the sprite's source
 * is a shared 1x1 dummy texture created on first use. Release destroys the texture and the sprite,
 * but leaves the shared dummy in place.
 */
using Bravonex.Lib.Asset;
using System;
using UnityEngine;

namespace Bravonex {
	public class VariableSprite {
		Sprite sprite;
		Texture texture;

        static Texture2D dummy = null;
		public static Texture2D Dummy { get {
            if (dummy == null) {
                dummy = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            }
            return dummy;
        }}

		public VariableSprite(Texture texture, Vector2 pivot) {
			this.texture = texture;
			var rect = new Rect(0, 0, texture.width, texture.height);
			sprite = Sprite.Create(Dummy, rect, pivot, Utility.PixelsToUnits, 0, SpriteMeshType.FullRect);
		}

		public Texture Texture { get { return texture; } }
		public Sprite Sprite { get { return sprite; } }

        public void Release() {
            UnityEngine.Object.Destroy(texture);
            UnityEngine.Object.Destroy(sprite);
        }
	}
}
