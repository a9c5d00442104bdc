/*
 * Supplies the save/load scroll list. Awake builds one entry per save slot from the stored slot
 * information, and a click on a row either saves the current novel into that slot or loads it.
 * IndividualSaveInfoTranslator turns slot information into an image, a date and body text. The
 * save/load panel sets isSaving to choose the mode.
 */
using System;
using System.Globalization;
using System.IO;
using NovelData;
using NovelUI;
using ralviRen;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IndividualSaveInfoTranslator
{
    public Texture2D Image;
    public string Date = string.Empty;
    public string Body = string.Empty;


    public IndividualSaveInfoTranslator(SaveStructure.IndividualSaveInformation information)
    {
        // A null slot leaves Image null and both strings empty.
        if(information == null) return;
        Image = information.screenShot;
        // Format "g" with the ja-JP culture gives a short date followed by a short time.
        Date = information.savedDate.ToString("g", new CultureInfo("ja-JP"));
        Body = information.BodyText;
    }
}

public class TaltalioSaveDataScrollViewItemFeeder : ScrollItemFeeder<IndividualSaveInfoTranslator>
{

    public bool isSaving
    {
        get;
        set;
    }

    void Awake()
    {
        for(int i = 0; i < SaveManager.SaveSlotNumber; ++i)
        {
            AddItem(new IndividualSaveInfoTranslator(SaveManager.Instance.IndividualSaveInformation(i)));
        }
    }

    protected override void InitPrefab(GameObject target, IndividualSaveInfoTranslator item)
    {
        // The slot index is the item's position in the list, matched by reference, and the click
        // handler captures it.
        var index = Items.FindIndex(i => i.content == item);
        SetTexture(target, "Image", item.Image);
        SetString(target, "Title", (index + 1).ToString("D2"));
        SetString(target, "Date", item.Date);
        SetString(target, "Body", item.Body);
        target.GetComponent<Button>().onClick.AddListener(() =>
            {
                if(isSaving)
                {
                    Save(target, index);
                }
                else
                {
                    // A click on an empty slot does nothing in load mode.
                    if(!SaveManager.Instance.IsIndividualDataExist(index)) { return; }
                    Load(index);
                }
            });
    }

    void Load(int index)
    {
        BaseNovelController.Load = true;
        BaseNovelController.SaveSlot = index;
        ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.black).SkipOnClick().OnFadingFinish(() =>
            {
                Application.LoadLevel("Novel");
            }).FadeOut(5);

        if(MultiSceneSound.Instance != null) { ((NovelMultiSceneSound)MultiSceneSound.Instance).FadeOutAndDestroy(5); }
    }

    void Save(GameObject target, int index)
    {
        var controller = MultiLanguageNovelController.Instance;
        var data = controller.Novel.Save();
        // Removes literal backslash-n sequences from the body text before it is stored.
        var body = controller.Novel.Text.Replace("\\n", string.Empty);
        var speaker = controller.Novel.Speaker;
        // The save runs inside the screenshot callback, so the row updates only after the 120 by
        // 90 snapshot arrives; the data, body and speaker are captured before the call.
        MultiLanguageNovelController.Instance.Novel.SnapScreen(new Vector2(120, 90), texture =>
            {
                var info = new SaveStructure.IndividualSaveInformation(speaker, body, texture);
                SaveManager.Instance.SaveIndividualData(index, data, info);
                SetTexture(target, "Image", SaveManager.Instance.IndividualSaveInformation(index).screenShot);
                // This row date uses the default ToString rather than the ja-JP short format that
                // the translator uses.
                SetString(target, "Date", info.savedDate.ToString());
                SetString(target, "Body", info.BodyText);
            });
    }
}
