/*
 * Full-screen viewer that steps through a gallery entry's unlocked difference images one at a
 * time. Setting AvailableDifference stores the list and shows the first image at once, so
 * assetManager and DifferenceNumber must be set before it. Each later ShowNextCG call advances,
 * and stepping past the last entry destroys the panel. Every image loads asynchronously, gets a
 * fixed or scrollable view based on its aspect ratio, and cross-fades over the view it replaces.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ralviRen;
using Bravonex.Lib.Asset;

public class CGInformation {
    public string Tag;
    public int Index;

    public CGInformation(string tag, int index) {
        this.Tag = tag;
        this.Index = index;
    }
}

public class CGViewPanel : MonoBehaviour {
    [SerializeField] private GameObject fixedCGViewPrefab;
    [SerializeField] private GameObject scrollableCGViewPrefab;
    [SerializeField] private Text indexText;
    [SerializeField] private float ordinaryRate = 0.75f;
    public int DifferenceNumber { get; set; }
    public BravonexAssetManager assetManager { get; set; }

    private List<CGInformation> availableDifference;
    public List<CGInformation> AvailableDifference {
        set { availableDifference = value; ShowNextCG(); }
    }

    private int currentIndexInList = -1;
    public void ShowNextCG() {
        currentIndexInList++;
        // The index starts at -1, so the first call shows entry 0; an empty list destroys the
        // panel on that first call.
        if (currentIndexInList == availableDifference.Count) {
            Destroy(gameObject);
            return;
        }
        var asset = assetManager.GetImage(availableDifference[currentIndexInList].Tag);
        Debug.Log(availableDifference[currentIndexInList].Tag);
        var assetInstance = asset.Create();
        releasingList.Add(assetInstance);
        // Copied into a local so the callback keeps this image's index even if ShowNextCG runs
        // again before loading ends.
        var index = availableDifference[currentIndexInList].Index;
        assetInstance.AddLoadCallback(delegate(Sprite sprite) {
            //スプライトをセット・インデックスを表示
            if (indexText != null) {
                indexText.text = (index + 1).ToString() + "\r\n/" + DifferenceNumber.ToString();
            }
            //アスペクト比が0.75にほぼ等しいならば
            bool isOrdinaryAspect = Mathf.Abs(sprite.rect.height / sprite.rect.width - ordinaryRate) < 0.005f;
            var previousView = currentView;
            // A 1024x768 image gives 0.75 and uses the fixed view, while 1024x1536 gives 1.5 and
            // uses the scrollable one.
            currentView = ralviRenTools.AddChild(gameObject, isOrdinaryAspect ? fixedCGViewPrefab : scrollableCGViewPrefab);
            currentView.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            currentView.GetComponent<CGViewBase>().SetImage(sprite);

            if (previousView == null) { return; }

            // The old view moves on top and fades out over 0.5 s, while a clear touch blocker
            // stops input; both are destroyed when the fade ends.
            previousView.transform.SetAsLastSibling();
            var block = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
            TweenAlpha.Begin(previousView, 0.5f, 0f).OnFinish = delegate() {
                Destroy(previousView);
                Destroy(block);
            };
        });
    }

    private GameObject currentView;
    private List<AssetInstance<Sprite>> releasingList = new List<AssetInstance<Sprite>>();
}
