/*
 * Gallery view that simply puts the sprite on this object's Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FixedCGView : CGViewBase {
    public override void SetImage(Sprite sprite) {
        GetComponent<Image>().sprite = sprite;
    }
}
