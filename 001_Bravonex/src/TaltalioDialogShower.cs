/*
 * ダイアログを表示するクラス
 */
using UnityEngine;
using ralviRen;

public class TaltalioDialogShower : MonoBehaviour
{
    public void ShowDialog(GameObject showingDialogPrefab)
    {
        // Creates the dialog under the shared root and copies the prefab's anchored position and
        // size onto the new instance.
        var created = ralviRenTools.AddChild(ralviRenRoot.Root, showingDialogPrefab);
        created.GetComponent<RectTransform>().anchoredPosition = showingDialogPrefab.GetComponent<RectTransform>().anchoredPosition;
        created.GetComponent<RectTransform>().sizeDelta = showingDialogPrefab.GetComponent<RectTransform>().sizeDelta;
    }
}
