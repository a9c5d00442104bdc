/*
 * Builds the gallery grid from the bundled gallery XML once the remote asset manager is ready.
 * Each "thumb" element becomes one item under the ScrollRect content, and its child nodes are its
 * difference images. A difference counts as unlocked when the global variable named by its "key"
 * attribute reads true in the copy of the saved global table taken at Start. Items with an
 * unlocked difference load the thumb's own image and unlock themselves, and a click opens a
 * CGViewPanel over the unlocked differences.
 */
using UnityEngine;
using ralviRen;
using System.Xml.Linq;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;
using System.Xml.Serialization;
using NovelData;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class CGsScrollView : MonoBehaviour {
    [SerializeField] private GameObject cgItemPrefab;
    [SerializeField] private GameObject cgViewPanelPrefab;
    [SerializeField] private TextAsset galleryXML;

    private BravonexAssetManager assetManager;

    [SerializeField]
    private string RemoteRoot = "http://assets.example/sakuya_resource";
    [SerializeField]
    private string IndexPath = "index.gallery.xml";

    private List<AssetInstance<Sprite>> releasingList = new List<AssetInstance<Sprite>>();

    private void Start() {
        XDocument xdoc = XDocument.Parse(galleryXML.text);
        var savedGlobalVarTable = SaveManager.Instance.GlobalVarTable;
        VarTable globalVarTable = savedGlobalVarTable==null?new VarTable():new VarTable(SaveManager.Instance.GlobalVarTable);
        BravonexAssetManager.New(RemoteRoot, IndexPath, delegate(BravonexAssetManager manager) {
            this.assetManager = manager;
            foreach (var element in xdoc.Descendants("thumb")) {
                // Every child node counts toward the total shown as the denominator in both the
                // item and the viewer.
                var maxDifference = element.Nodes().Count();
                var cgItem = ralviRenTools.AddChild(GetComponent<ScrollRect>().content.gameObject, cgItemPrefab);
                //解放状態を確認
                var unlockedDifs = element.Nodes().Select((XNode dif, int index) => new { dif, index }).Where(pair => (globalVarTable[(pair.dif as XElement).Attribute("key").Value] as IBoolType).ToBool());
                //リスナを登録
                cgItem.GetComponent<Button>().onClick.AddListener(delegate() {
                    // unlockedDifs is a lazy query that keeps each child's original position, so
                    // the viewer shows true numbers; it is re-run here and on each Count call.
                    var cgViewPanel = ralviRenTools.AddChild(ralviRenRoot.Root, cgViewPanelPrefab);
                    cgViewPanel.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                    cgViewPanel.GetComponent<CGViewPanel>().assetManager = manager;
                    cgViewPanel.GetComponent<CGViewPanel>().DifferenceNumber = maxDifference;
                    // Set last, because the setter shows the first image at once using the manager
                    // and count assigned above.
                    cgViewPanel.GetComponent<CGViewPanel>().AvailableDifference = unlockedDifs.Select(pair => new CGInformation((pair.dif as XElement).Attribute("key").Value, pair.index)).ToList();
                });
                //解放済みならば差分1枚目読み込み
                if (unlockedDifs.Count() > 0) {
                    //UIを設定
                    var asset = assetManager.GetImage(element.Attribute("key").Value);
                    var assetInstance = asset.Create();
                    releasingList.Add(assetInstance);
                    assetInstance.AddLoadCallback(delegate(Sprite sprite) {
                        // With three differences, the first and third unlocked, this shows "2/3"
                        // and the viewer gets indices 0 and 2.
                        cgItem.GetComponent<CGItem>().Unlock(sprite, unlockedDifs.Count(), maxDifference);
                    });
                }
            }
        });
    }
}
