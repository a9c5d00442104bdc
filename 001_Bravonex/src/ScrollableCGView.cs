using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrollable view used when the CG is not of the standard aspect ratio: the picture keeps its
/// aspect, fills the view's short side and scrolls along the long one.
/// </summary>
public class ScrollableCGView : CGViewBase {
    public override void SetImage(Sprite sprite) {
        var scrollRect = GetComponent<ScrollRect>();
        scrollRect.content.GetComponent<Image>().sprite = sprite;
        var viewSize = GetComponent<RectTransform>().rect.size;
        var aspect = sprite.rect.width / sprite.rect.height;
        // Wider than the view: full height, scrolled sideways. Otherwise full width, scrolled up
        // and down.
        bool wide = aspect > viewSize.x / viewSize.y;
        scrollRect.horizontal = wide;
        scrollRect.vertical = !wide;
        scrollRect.content.sizeDelta = wide ? new Vector2(viewSize.y * aspect, viewSize.y) : new Vector2(viewSize.x, viewSize.x / aspect);
    }
}
