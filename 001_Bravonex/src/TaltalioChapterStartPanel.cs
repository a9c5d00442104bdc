/*
 * Fills the chapter start panel and decides whether its button may start the chapter. A passport
 * lets the player through for free; otherwise requiredLife is charged. If life is short, the
 * player gets the roulette when the daily bonus is due, or a notice when it is not. Starting
 * closes the dialog, which then runs onNextButton.
 */
using NovelData;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class TaltalioChapterStartPanel : MonoBehaviour {
    [SerializeField] private Text title;
    [SerializeField] private Text description;
    [SerializeField] private Button button;
    [SerializeField] private GameObject roulettePrefab;
    [SerializeField] private int requiredLife = 50;

    public void Set(string title, string description, System.Action onNextButton)
    {
        this.title.text = title;
        this.description.text = description;

        this.button.onClick.AddListener(() =>
        {
            // passport100, or a passport matching the selected character index, always passes
            // before any scenario check.
            if (SaveManager.Instance.nonConsumableItems.Contains("passport100")
                || SaveManager.Instance.nonConsumableItems.Contains("passport" + Singleton<TaltalioSelectionExtension>.Instance.currentSelectingCharacterIndex)) {
                GetComponent<TaltalioDialogBase>().Close(onNextButton);
                button.enabled = false;
                return;
            }

            var currentNovelName = MultiLanguageNovelController.Instance.ScenarioID;
            // Scenario names are matched by substring, and only the first matching name is tested;
            // each name has its own passport item.
            if (currentNovelName.Contains("cain")) {
                if (SaveManager.Instance.nonConsumableItems.Contains("passport0")) {
                    GetComponent<TaltalioDialogBase>().Close(onNextButton);
                    return;
                }
            }
            else if (currentNovelName.Contains("yuie")) {
                if (SaveManager.Instance.nonConsumableItems.Contains("passport1")) {
                    GetComponent<TaltalioDialogBase>().Close(onNextButton);
                    return;
                }
            }
            else if (currentNovelName.Contains("tomoyuki")) {
                if (SaveManager.Instance.nonConsumableItems.Contains("passport2")) {
                    GetComponent<TaltalioDialogBase>().Close(onNextButton);
                    return;
                }
            }
            else if (SaveManager.Instance.nonConsumableItems.Count > 0) {
                GetComponent<TaltalioDialogBase>().Close(onNextButton);
                return;
            }

            // With the default of 50, a life of 60 is charged down to 10; a life of 49 starts
            // nothing.
            if(SaveManager.Instance.CurrentLife >= this.requiredLife)
            {
                SaveManager.Instance.ConsumptLife(this.requiredLife);
                GetComponent<TaltalioDialogBase>().Close(onNextButton);
                button.enabled = false;
            }
            else
            {
                // Zero time left means the daily bonus can still be claimed today.
                if (SaveManager.Instance.TimeUntilNextDailyBonus == System.TimeSpan.Zero)
                {
                    ralviRenTools.AddChild(ralviRenRoot.Root, this.roulettePrefab);
                }
                else
                {
                    new ralviRenDialogBuilder().SetTitle(LULocalization.Get("no_jewel")).AddCancelButton("OK").Build();
                }
            }
        });
    }

    /// <summary>
    /// Asks for confirmation, then fades to black over two seconds and loads the Title scene.
    /// </summary>
    public void OnTopButton() {
        new ralviRenDialogBuilder()
            .SetBody(LULocalization.Get("title_confirmation"))
            .AddButton(LULocalization.Get("OK"), () => {
                ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.black).SkipOnClick().OnFadingFinish(() => {
                    Application.LoadLevel("Title");
                }).FadeOut(2f);
                return false;
            })
            .AddCancelButton(LULocalization.Get("Cancel"))
            .SetHorizontalButtonStyle()
            .Build();
    }
}
