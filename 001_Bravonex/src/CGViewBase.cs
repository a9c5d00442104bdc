/*
 * Base class through which CGViewPanel hands a loaded sprite to the view prefab it chose.
 */
using UnityEngine;
using Bravonex.Lib.Asset;

public abstract class CGViewBase : MonoBehaviour {
    public abstract void SetImage(Sprite sprite);
}
