/*
 * Example that creates an asset manager from serialized remote settings and requests one image by
 * key. Once it has loaded, the sprite is placed on this object's SpriteRenderer.
 */
using UnityEngine;
using Bravonex.Lib.Asset;

public class GalleryExampleController : MonoBehaviour {
	[SerializeField]
	string remoteRoot = "http://localhost";
	[SerializeField]
	string indexPath = "XML/index.xml";
	
	AssetInstance<Sprite> instance;
	// Use this for initialization
	void Start () {
		BravonexAssetManager.New(remoteRoot, indexPath, manager => {
			var factory = manager.GetImage("ev_sakuya_01");
			instance = factory.Create();
			instance.AddLoadCallback(spr => {
				GetComponent<SpriteRenderer>().sprite = spr;
			});
		});
	}
}
