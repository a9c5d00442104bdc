/*
 * Fills the chapter end panel and its progress bar; the next button closes the dialog and then
 * runs the given action.
 */
using UnityEngine;
using UnityEngine.UI;
using NovelData;

public class TaltalioChapterEndPanel : MonoBehaviour {
    [SerializeField] private Text title;
    [SerializeField] private Text description;
    [SerializeField] private Text progressText;
    [SerializeField] private Slider progressSlider;
    [SerializeField] private Button nextButton;

    public void Set(string title, string description, System.Action onNextButton)
    {
        this.title.text = title;
        this.description.text = description;

        // Integer percent of the novel read: 250 read of a wordCount of 1000 gives 25, and the
        // slider gets 0.25.
        var percentage = 100 * SaveManager.Instance.ReadCount() / int.Parse(MultiLanguageNovelController.Instance.Novel.Meta["wordCount"]);
        this.progressText.text = percentage.ToString();
        this.progressSlider.value = percentage / 100f;

        this.nextButton.onClick.AddListener(() =>
        {
            GetComponent<TaltalioDialogBase>().Close(onNextButton);
        });
    }
}
