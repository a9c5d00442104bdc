/*
 * Handles the side-menu buttons. Save and load switch the mode of the shared save/load panel, and
 * title asks for confirmation before fading to black and loading the Title scene.
 */
using ralviRen;
using UnityEngine;

public class SideMenuButtons : MonoBehaviour
{

    public void OnShopButton()
    {
        
    }

    public void OnSaveButton()
    {
        Singleton<TaltalioSaveLoadPanel>.Instance.IsLoad = false;
    }

    public void OnLoadButton()
    {
        Singleton<TaltalioSaveLoadPanel>.Instance.IsLoad = true;
    }

    public void OnTitleButton()
    {
        new ralviRenDialogBuilder()
            .SetBody(LULocalization.Get("title_confirmation"))
            .AddButton(LULocalization.Get("OK"), () =>
            {
                // A click can skip the fade, and the scene loads only when the fading finishes.
                ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.black).SkipOnClick().
                    OnFadingFinish(() => {
                        Application.LoadLevel("Title");
                    }).FadeOut(2);
                return false;
            })
            .AddCancelButton(LULocalization.Get("Cancel"))
            .SetHorizontalButtonStyle()
            .Build();
    }
}
