/*
 * Builds one sprite-renderer object per sprite, all placed at the centre of the sprites' combined
 * area, and draws them in list order through their sorting order.
 */
using UnityEngine;
using Bravonex;
using Bravonex.Helper;
using System.Collections.Generic;
using System.Linq;
using System;

[RequireComponent(typeof(SpriteRenderer))]
public class BravonexPartialSprite : MonoBehaviour, Prefabable
{
	public class NamedSprite
	{
		public string name;
		public Sprite sprite;
	}

	public static Rect CreateSprites(IEnumerable<Sprite> sprites, GameObject cam, int layerNumber, out List<BravonexPartialSprite> objects)
	{
		// Names are two-digit indexes, so three sprites become "00", "01" and "02".
		var nsprites = sprites.Select((Sprite spr, int i) => new NamedSprite { name = string.Format("{0:D2}", i), sprite = spr });
		
		return CreateSprites(nsprites.ToList(), cam, layerNumber, out objects);
	}

	public static Rect CreateSprites(List<NamedSprite> sprites, GameObject cam, int layerNumber, out List<BravonexPartialSprite> objects)
	{
		var area_ = Utility.SetSum(sprites.Select(spr=>spr.sprite.Area()));

		// When SetSum yields no area, no objects are created and an empty list with a default rect
		// is returned.
		if (area_ != null)
		{
			var area = area_.Value;

			// The y of the centre is negated before the centre is converted from pixels to units
			// and used as every object's position.
			area.center = new Vector2(area.center.x, -area.center.y);
			var distance = area.center / Utility.PixelsToUnits;

			var spr_list = sprites.Select((nsprite, i) =>
			{
				var spr = nsprite.sprite;

				var obj = Prefab<BravonexPartialSprite>.Create(nsprite.name, cam);
				obj.gameObject.layer = layerNumber;
				obj.Sprite = spr;
				obj.Index = i;
				obj.transform.AssignPosition(distance);

				return obj;
			});

			// The objects are only created here, when the lazy Select is enumerated by ToList.
			objects = spr_list.ToList();

			return area;
		}
		else
		{
			objects = new List<BravonexPartialSprite>();
			return default(Rect);
		}

	}


	Material Material
	{
		get
		{
			return GetComponent<Renderer>().material;
		}
	}

	SpriteRenderer Renderer
	{
		get
		{
			return GetComponent<SpriteRenderer>();
		}
	}

	public Sprite Sprite
	{
		get
		{
			return Renderer.sprite;
		}
		set
		{
			Renderer.sprite = value;
		}
	}

	public int Index
	{
		get
		{
			return Renderer.sortingOrder;
		}
		set
		{
			Renderer.sortingOrder = value;
		}
	}

	public void OnCreate()
	{
		Material.name = "Partial Sprite Material";
		Material.shader = Shader.Find("Bravonex/Direct");	
	}

}
