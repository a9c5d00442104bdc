/*
 * Looks up the NovelManager among the parents, caches it once found, and exposes it as both
 * Manager and ImageManager.
 */
using UnityEngine;

public class BravonexBehaviour : MonoBehaviour
{
	public static void Destroy (GameObject obj)
	{
		// Deactivating first hides the object at once, since Destroy completes later in the frame.
		obj.SetActive (false);
		UnityEngine.Object.Destroy (obj);
	}

	NovelManager novel;

	protected NovelManager Manager {
		get {
			if (novel == null)
				novel = GetComponentInParent<NovelManager> ();

			return novel;
		}
	}

	BravonexAssetManager image;

	protected Bravonex.IImageManager ImageManager {
		get {
			return Manager;
		}
	}
}
