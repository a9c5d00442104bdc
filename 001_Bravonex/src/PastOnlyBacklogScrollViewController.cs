/*
 * Fills a scroll view with one text item per backlog entry up to the current index. After one
 * frame it pads the top of the layout so that a short log sits at the bottom of the view. The
 * backlog is opened in Awake and closed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class PastOnlyBacklogScrollViewController : MonoBehaviour
{
    [SerializeField]
    GameObject backlogItemPrefab = default(GameObject);

    Bravonex.BacklogManager backlogManager;

    void Awake()
    {
        backlogManager = MultiLanguageNovelController.Instance.CallBacklog();
    }

    // Use this for initialization
    IEnumerator Start()
    {
        var content = GetComponent<ScrollRect>().content;
        var objects = new List<GameObject>();
        // The bound is inclusive, so entries 0 through CurrentIndex are shown and nothing past the
        // current position appears.
        for (int i = 0; i <= backlogManager.CurrentLog.CurrentIndex; i++)
        {
            var item = backlogManager.CurrentLog.Item(i);
            var o = ralviRenTools.AddChild(content.gameObject, backlogItemPrefab);
            o.GetComponent<Text>().text = string.IsNullOrEmpty(item.Speaker) ? item.Text : item.Speaker + "\r\n" + item.Text;
            objects.Add(o);
        }

        // Waits one frame so the layout assigns item heights before they are measured.
        yield return 0;

        if(objects.Count() != 0)
        {
            var totalHeight = objects.Select(item => item.GetComponent<RectTransform>().rect.height).Sum() + (objects.Count() - 1) * content.GetComponent<VerticalLayoutGroup>().spacing;
            if(totalHeight < GetComponent<RectTransform>().rect.height)
            {
                // For example, a view 500 high with two items of 100 and spacing 10 gives a total
                // of 210 and a top padding of 290.
                var paddingTop = Mathf.FloorToInt(GetComponent<RectTransform>().rect.height - totalHeight);
                content.GetComponent<VerticalLayoutGroup>().padding.top = paddingTop;
            }
        }

        foreach(var obj in objects)
        {
            obj.transform.SetParent(content.transform);
        }
    }

    void OnDestroy()
    {
        backlogManager.Close();
    }
}
