/*
 * Builds the shop screen from the server's cached purchase list, keeping only products that the
 * billing instance reports as available, and restores earlier purchases. Start splits the kept
 * items by kind: "passport" items become a global passport button plus character passport rows,
 * and "point" items become jewel rows. Restore re-sends each purchased item to the server and, on
 * success, grants jewels or records a passport, reading the characterNames map that Start filled.
 */
using LanmeTia.Billing;
using LanmeTia.Json;
using LanmeTia.Networking;
using NovelData;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel:MonoBehaviour
{
    [SerializeField]
    GameObject charaPassportPrefab;
    [SerializeField]
    GameObject jewelItemPrefab;
    [SerializeField]
    GameObject tapjoyButton;
    [SerializeField]
    GameObject passportButton;

    [SerializeField]
    GameObject charaPassportParent;
    [SerializeField]
    GameObject shopItems;
    [SerializeField]
    GameObject cautions;

    [SerializeField]
    TextAsset characterXML;

	void Start()
    {
        // In safe mode the offer-wall button is removed; otherwise its click opens the offer wall.
        if (NovelAPI.CachedDataStart.safe_mode) Object.Destroy(tapjoyButton);
        else tapjoyButton.GetComponent<Button>().onClick.AddListener(AdInit.Instance.ShowTapjoyOfferWall);
        // get purchase list
        var cachedPurchase = NovelAPI.CachedDataPurchase;

        var cachedList = LanmeTiaBilling.Instance.AvailableItems;

        // remove not avilable items
        var items = cachedPurchase.items.Where(item =>
        {
            // A purchase entry is kept only if its product_id equals the Id of some available
            // billing item. The query is lazy, so every Count, LastOrDefault or loop below runs it
            // again.
            return cachedList.Select(av => av.Id).Contains(item.product_id);
        });
        Debug.Log(items.Count());

        // cached available passports
        var cachedAvailablePassports = items.Where(item => item.kind == "passport").OrderBy(item => item.point);
        // Get global passport
        if (cachedAvailablePassports.Count() > 0)
        {
            // if last of list has under 100 point value
            if (cachedAvailablePassports.LastOrDefault().point < 100) Object.Destroy(passportButton);
            else
            {
                // After the ascending sort, the highest-point passport is last and becomes the
                // global one. This branch runs only when that point is 100 or more; otherwise the
                // passport button was removed and no character rows are shown.
                var global = cachedAvailablePassports.LastOrDefault();
                passportButton.GetComponent<TaltalioPassport>().Set(cachedList.FirstOrDefault(item => item.Id == global.product_id), null, global.point);
                characterNames[global.point] = "All characters";

                // gets character passports
                var charaList = XDocument.Parse(characterXML.text).Descendants("character");
                // Every passport except the global one gets a character row; the global entry is
                // dropped by comparing each item against the last element.
                var charaPassports = cachedAvailablePassports.Where(item => item != cachedAvailablePassports.LastOrDefault());
                foreach (var charaPassport in charaPassports)
                {
                    var newChild = charaPassportParent.AddChild(charaPassportPrefab);
                    // The character name comes from the XML "character" whose id attribute equals
                    // the passport's point as text, so point 3 matches id "3".
                    var name = charaList.FirstOrDefault(node=>node.Attribute("id").Value == charaPassport.point.ToString()).Element("name").LocalizedValue();
                    newChild.GetComponent<TaltalioPassport>().Set(cachedList.FirstOrDefault(item => item.Id == charaPassport.product_id), name, charaPassport.point);
                    // Names are kept by the passport's point value, the key the restore looks up.
                    characterNames[charaPassport.point] = name;
                }
                var passportLayout = charaPassportParent.GetComponent<VerticalLayoutGroup>();
                // Height fits n rows with spacing only between them: 3 rows of 100 with spacing 10
                // give 3*110-10 = 320.
                charaPassportParent.GetComponent<LayoutElement>().preferredHeight = charaPassports.Count() * (charaPassportPrefab.GetComponent<RectTransform>().rect.height + passportLayout.spacing) - passportLayout.spacing;
            }
        }

        var jewelItems = items.Where(item => item.kind == "point");
        foreach (var item in jewelItems)
        {
            var newChild = shopItems.AddChild(jewelItemPrefab);
            newChild.GetComponent<TaltalioJewelItem>().Set(cachedList.FirstOrDefault(cache => cache.Id == item.product_id), item.point);
        }
    }
    public void OnRestoreButton()
    {
        var purchasedItem = LanmeTiaBilling.Instance.GetPurchasedItems();
        // A null or empty purchase list shows the no-restore notice and restores nothing.
        if (purchasedItem == null || purchasedItem.Count() == 0)
        {
            (new ralviRenDialogBuilder()).SetBody(LULocalization.Get("no_restore")).AddCancelButton(LULocalization.Get("OK")).Build();
            return;
        }

        foreach (var result in purchasedItem)
        {
            // Each item sends its own request and shows its own result dialog, so several
            // purchases produce several dialogs.
            OnRestoreItem(result);
        }
    }

    void OnRestoreItem(Result result)
    {
        // The purchase is sent with quantity 1 plus its token and signature. Granting happens only
        // in the success callback, and a failure shows a generic retry dialog.
        NovelAPI.SendPurchase(result.Item.Id, 1, result.Token, result.Signature, s =>
        {
            string bodyMessage = string.Empty;
            if (result.Item.Type == BillingType.CONSUMABLE)
            {
                Debug.Log("checking unconsumed items...");
                // The jewel amount is the point of the cached entry with the same product id. The
                // item is consumed at the store after the jewels are added.
                var itemPoint = NovelAPI.CachedDataPurchase.items.FirstOrDefault(cache => cache.product_id == result.Item.Id).point;
                NovelData.SaveManager.Instance.GainLife(itemPoint);
                AndroidInAppPurchaseManager.instance.consume(result.Item.Id);
                bodyMessage = itemPoint.ToString() + " " + LULocalization.Get("jewels");
            }
            else // non consumable(Passport)
            {
                var passportPoint = NovelAPI.CachedDataPurchase.items.FirstOrDefault(cache => cache.product_id == result.Item.Id).point;
                // The passport is stored under "passport" plus its point, for example "passport3".
                // It is added only when that key is missing, so restoring twice records it once.
                if (!NovelData.SaveManager.Instance.nonConsumableItems.Contains("passport" + passportPoint.ToString()))
                {
                    NovelData.SaveManager.Instance.OnBoughtNonConsumable("passport" + passportPoint.ToString());
                }
                bodyMessage = "Passport: " + characterNames[passportPoint];
            }

            (new ralviRenDialogBuilder()).SetTitle(LULocalization.Get("restore_done")).SetBody(bodyMessage).AddCancelButton(LULocalization.Get("OK")).Build();
        },
        e =>
        {
            (new ralviRenDialogBuilder()).SetBody("Oops, something wrong! Please retry later or contact us...").AddCancelButton(LULocalization.Get("OK")).Build();
        }
        );
    }

    /// <summary>
    /// Passport names by point value, filled in Start; stays empty when no global passport was set up.
    /// </summary>
    Dictionary<int, string> characterNames = new Dictionary<int, string>();
}
