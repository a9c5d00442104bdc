/*
 * Fades the title screen in from white and, when the fade ends, opens the name input panel if no
 * user name is stored. The album button fades out to white and then loads the "Album" scene.
 */
using ralviRen;
using UnityEngine;

public class TitleScene : MonoBehaviour
{
    [SerializeField]
    GameObject nameInputPanelPrefab;

    void Awake()
    {
        ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white).SkipOnClick().OnFadingFinish(() =>
        {
            if (string.IsNullOrEmpty(NovelData.ConfigCenter.Instance.GetStringField(NovelData.ConfigCenter.UserName)))
            {
                ralviRenTools.AddChild(ralviRenRoot.Root, nameInputPanelPrefab);
            }
        }
        ).FadeIn(1f);
    }
    public void OnAlbumButton()
    {
        ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.white).SkipOnClick().OnFadingFinish(() =>
            {
                Application.LoadLevel("Album");
            }
        ).FadeOut(1f);
    }

    public void OnTaltalioAppsButton()
    {
    }
}
