/*
 * Looks up image entries in an XML index and turns them into sprite asset factories, resolved
 * against the index's remote root. New builds the manager from a prefab and loads the index. It
 * then passes the manager to onAwake once loading completes. The index object must exist before
 * Load runs, and Awake creates it.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

using Bravonex.Lib.Asset;
using Bravonex.Helper;
using Bravonex.Class;

using ObjectModel;

public class BravonexAssetManager : MonoBehaviour, Bravonex.Prefabable
{
	protected XMLIndex index;
	
	public AssetFactory<Sprite> GetImage(string key)
	{
		var element = index.Table.FindImage(key);
		// A missing key raises an exception instead of returning a null factory.
		if(element == null)
		{
			throw new System.Exception("No such image:" + key);
		}
		return GetImage(element);
	}

	public AssetFactory<Sprite> GetImage(XElement e)
	{
        return ImageFactory.CreateSpriteImage(e, index.RemoteRoot).SpriteAsset;
	}
	
	protected virtual void Awake()
	{
		index = new XMLIndex();
	}
	
	public virtual void OnCreate()
	{
		BravonexThreadTrigger.Create();
	}
	
	public static void New(string remoteRoot, string indexPath, System.Action<BravonexAssetManager> onAwake)
	{
		var manager = Prefab<BravonexAssetManager>.Create("BravonexAssetManager");
		manager.index.Load(remoteRoot, indexPath, new ConstantValueTable(null), true, ()=>
		{
			onAwake.Call(manager);
		});
	}
}
