/*
 * Shows one album panel at a time, switched by the buttons under tabParent. Button order in the
 * hierarchy is the tab index and also indexes panelPrefabs, so the two must line up. Each tab
 * press restyles all buttons, destroys the old panel and adds the new one under the UI root.
 */
using System.Linq;
using UnityEngine;
using ralviRen;

public class TaltalioAlbumSceneController : MonoBehaviour {
    [SerializeField] private GameObject[] panelPrefabs;
    [SerializeField] private GameObject tabParent;
    private GameObject currentPanel;

    private void Start() {
        foreach (var item in tabParent.GetComponentsInChildren<UnityEngine.UI.Button>().Select((v, i) => new {v, i})) {
            // Copied per button so each listener passes its own index.
            var index = item.i;
            item.v.onClick.AddListener(() => this.OnTabPush(index));
        }

        this.OnTabPush(0);
        ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white).SkipOnClick().FadeIn(2f);
    }

    public void OnTabPush(int tabIndex) {
        foreach (var item in tabParent.GetComponentsInChildren<UnityEngine.UI.Button>().Select((v, i) => new {v, i}))
        {
            var position = item.v.GetComponent<RectTransform>().anchoredPosition;
            // The pressed tab sits higher and cannot be pressed again.
            position.y = (item.i == tabIndex) ? -28f : -58.5f;
            item.v.GetComponent<RectTransform>().anchoredPosition = position;
            item.v.interactable = item.i != tabIndex;
        }
        
        if (this.currentPanel != null) {
            GameObject.Destroy(this.currentPanel);
        }

        this.currentPanel = ralviRenTools.AddChild(ralviRenRoot.Root, this.panelPrefabs[tabIndex]);
    }

    public void OnCloseButton() {
            ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white).SkipOnClick().OnFadingFinish(() =>
            {
                Application.LoadLevel("Title");
            }).FadeOut(1f);
    }
}
