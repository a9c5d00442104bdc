/*
 * Builds a choice panel with one button per option, and each button closes the dialog with that
 * option's call. Lists of fewer than five options are centered vertically, and a touch block
 * covers the first second after the panel starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bravonex.Scenario;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class TaltalioSelectionPanel : MonoBehaviour
{
    [SerializeField]
    GameObject selectionParent = default(GameObject);
    [SerializeField]
    GameObject selectionItemPrefab = default(GameObject);

    IEnumerable<Option> options;

    // Use this for initialization
    IEnumerator Start()
    {
        var block = ralviRenTouchBlockScreen.Block();
        yield return new WaitForSeconds(1f);
        Object.Destroy(block);
    }

    public void SetOptions  (IEnumerable<Option> options)
    {
        this.options = options;
        foreach(var option in options)
        {
            // Copies the loop variable so that each button's listener keeps its own option.
            var op = option;
            var o = ralviRenTools.AddChild(selectionParent, selectionItemPrefab);
            o.GetComponentInChildren<Text>().text = option.Text;
            o.GetComponent<Button>().onClick.AddListener(() =>
            {
                GetComponent<TaltalioDialogBase>().Close(op.Call);
                });
        }

        if(options.Count() < 5)
        {
            var height = GetComponentInChildren<ScrollRect>().GetComponent<RectTransform>().rect.height;
            var childHeight = 99;

            var layout = selectionParent.GetComponent<VerticalLayoutGroup>();
            // For example, a view 600 high with spacing 10 and three options gives (600 - 109 * 3
            // - 10) / 2 = 131.5, which floors to a top padding of 131.
            layout.padding.top = Mathf.FloorToInt((height - (childHeight + layout.spacing) * options.Count() - layout.spacing) / 2);
        }
    }
}
