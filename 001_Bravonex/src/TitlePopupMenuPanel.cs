/*
 * Title popup menu; the settings button opens the settings panel from Resources and closes this
 * popup.
 */
using UnityEngine;
using ralviRen;

public class TitlePopupMenuPanel : MonoBehaviour {
    public void OnSupportButton() {
    }
    public void OnSettingsButton() {
        ralviRenTools.AddChild(transform.parent.gameObject, Resources.Load<GameObject>("Settings/SettingsPanel"));
        Destroy(gameObject);
    }
    public void OnHelpButton() {
    }
}
