/*
 * Combines several sprite strategies into one asset that is an array of sprites. Download starts
 * every factory's download under one Synchronize and forwards any failure to onError through a
 * shared Callback. Load creates an instance per sprite, makes each a dependency, and delivers the
 * loaded sprites in constructor order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	public class SpriteSet : IAssetStorategy<Sprite[]>
	{
		public SpriteSet (IEnumerable<IAssetStorategy<Sprite>> sprites)
		{
			this.sprites = sprites.Select (s => BravonexAssetCache.Instance.CreateFactoryByStorategy (s)).ToArray ();

			// Ids "A" and "B" give "SpriteSet:A+B". Aggregate without a seed throws on an empty
			// sequence, so at least one sprite is required.
			identifier = "SpriteSet:" + sprites.Select (spr => spr.Id).Aggregate ((a, b) => a + "+" + b);
		}

		AssetFactory<Sprite>[] sprites;
		string identifier;

		public string Id {
			get {
				return identifier;
			}
		}

		public bool IsOnLocal {
			get {
				return sprites.All (spr => spr.IsOnLocal);
			}
		}

		public long LoadSize (Sprite[] asset)
		{
			return asset.Length;
		}

		public void Download (bool beforeLoading, Action callback, Action onError)
		{
			var errorCallback = new Callback ();
			errorCallback.AddAction (onError);

			var sync = new Synchronize ();
			using (var synchr = sync.Start ()) {
				foreach (var spr in sprites) {
					// Each synchr.Add() yields the completion action for one sprite. Errors from
					// any sprite go to the same errorCallback.
					spr.Download (beforeLoading, synchr.Add (), () => errorCallback.Call ());
				}
			}
			sync.AddCallback (callback);
		}

		public void Load (AssetInstance<Sprite[]> instance, Action<Sprite[]> callback)
		{
			var spriteInstances = new List<AssetInstance<Sprite>> ();

			var sync = new Synchronize ();
			using (var synchr = sync.Start ()) {
				foreach (var spr in sprites) {
					var spriteInstance = spr.Create ();
					spriteInstance.AddLoadCallback (synchr.Add ());
					instance.DependsOn (spriteInstance);

					spriteInstances.Add (spriteInstance);
				}
			}

			// spriteInstances is filled in the same order as sprites, so the array order matches
			// the constructor's order.
			sync.AddCallback (() => callback.Call (spriteInstances.Select (i => i.Asset).ToArray ()));
		}

		public void Unload (Sprite[] asset)
		{
		}
	}
}
