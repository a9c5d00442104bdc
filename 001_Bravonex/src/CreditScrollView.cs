/*
 * Fills a ScrollRect with one staff item per "staff" element of the credit XML, stacks the items
 * downward at a fixed step, and then sizes the content to fit them all.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CreditScrollView : MonoBehaviour
{
	[SerializeField]
	TextAsset creditXML;
	[SerializeField]
	GameObject staffItemPrefab;
	[SerializeField]
	float space;

    XDocument creditDoc;
    List<GameObject> itemList = new List<GameObject>();

    /// <summary>
    /// One staff item per "staff" element, each below the previous one by its height plus space.
    /// </summary>
    void Start()
    {
        creditDoc = XDocument.Parse(creditXML.text);
        var content = GetComponent<ScrollRect>().content;
        foreach (var element in creditDoc.Descendants("staff"))
        {
            var item = ralviRen.ralviRenTools.AddChild(content.gameObject, staffItemPrefab);
            var rect = item.GetComponent<RectTransform>();
            // Each item is offset by its index times the step: with height 80 and space 10, the
            // third item (Count 2) moves 180 down.
            rect.anchoredPosition += Vector2.down * itemList.Count * (rect.sizeDelta.y + space);
            item.GetComponent<StaffItem>().SetStaff(element);
            itemList.Add(item);
        }
        // Content height is the count times the prefab's step, so 3 items give 270, which includes
        // one trailing space after the last item.
        content.sizeDelta = new Vector2(content.sizeDelta.x, itemList.Count * (staffItemPrefab.GetComponent<RectTransform>().sizeDelta.y + space));
    }
}
