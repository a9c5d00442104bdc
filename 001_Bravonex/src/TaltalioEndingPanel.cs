/*
 * Handles the three ending-screen buttons. Each one creates a black screen fade on the root that a
 * click can skip, then loads a scene when the fade finishes. Two buttons load Novel and one loads
 * Title.
 */
using UnityEngine;
using ralviRen;

public class TaltalioEndingPanel : MonoBehaviour
{


    //はじめからボタン
    public void OnBeginningButton()
    {
        ralviRenScreenFading screenFading = ralviRenScreenFading.Create(ralviRenRoot.Root);

        screenFading.SkipOnClick().ScreenColor(Color.black).OnFadingFinish(() =>
        {
            Application.LoadLevel("Novel");

        });
        // FadeOut is called only after OnFadingFinish is registered, so the scene load is in place
        // when the fade ends.
        screenFading.FadeOut(5f);
    }


    //キャラクター選択ボタン
    public void OnCharaSeleButton()
    {
        // Unlike the beginning button, this one sets the controller's static Load flag and a
        // SaveSlot of -2 before the fade, so the same Novel scene starts with these values.
        NovelUI.BaseNovelController.Load = true;

        NovelUI.BaseNovelController.SaveSlot = -2;

        ralviRenScreenFading screenFading = ralviRenScreenFading.Create(ralviRenRoot.Root);

        screenFading.SkipOnClick().ScreenColor(Color.black).OnFadingFinish(() =>
        {
            Application.LoadLevel("Novel");

        });
        screenFading.FadeOut(5f);

    }

    public void OnTitleButton()
    {
        //Title.unity
        ralviRenScreenFading screenFading = ralviRenScreenFading.Create(ralviRenRoot.Root);

        screenFading.SkipOnClick().ScreenColor(Color.black).OnFadingFinish(() =>
        {

            Application.LoadLevel("Title");

        });
        screenFading.FadeOut(5f);
    }
}
