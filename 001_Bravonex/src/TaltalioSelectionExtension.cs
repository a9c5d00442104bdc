/*
 * Hooks into the running novel to react to script events and choices, and tracks which character
 * route is selected. Start waits until the novel exists. It then sends each event dictionary, by
 * its kind, to a chapter panel, a terminal panel or a flag, and sends each choice to either the
 * ordinary or the character selection panel. The route index is stored with each individual save
 * under a route tag and restored on load.
 */
using System.Collections;
using System.Collections.Generic;
using NovelData;
using ralviRen;
using UnityEngine;

public class TaltalioSelectionExtension : MonoBehaviour
{
    [SerializeField]
    GameObject selectionPanelPrefab;
    [SerializeField]
    GameObject characterSelectionPrefab;
    [SerializeField]
    GameObject chapterStartPanelPrefab = default(GameObject);
    [SerializeField]
    GameObject chapterEndPanelPrefab = default(GameObject);
    [SerializeField]
    GameObject terminalPanelPrefab = default(GameObject);

    /// <summary>
    /// Route index that means no character has been chosen yet.
    /// </summary>
    public static readonly int CommonRoute = -1;

    public int currentSelectingCharacterIndex = CommonRoute;
    /// <summary>
    /// A select_character event sets this flag and opening the character panel clears it, so only
    /// the next choice uses that panel.
    /// </summary>
    bool showCharacterSelectionAtNextSelectionEvent = false;

    void Awake()
    {
        // OnDestroy removes these handlers, so the save manager does not call into a destroyed
        // object.
        SaveManager.Instance.OnIndividualLoad += OnLoad;
        SaveManager.Instance.OnIndividualSave += OnSave;
    }

    void OnLoad(string loadFileName)
    {
        // A save without a route tag falls back to the scenario id: cain maps to 0, yuie to 1 and
        // tomoyuki to 2, and with no match the current index is kept.
        if(ES2.Exists(loadFileName + "&tag=route"))
        {
            currentSelectingCharacterIndex = ES2.Load<int>(loadFileName + "&tag=route");
            Debug.Log(currentSelectingCharacterIndex);
        }
        else if(MultiLanguageNovelController.Instance.Novel.ScenarioId.Contains("cain"))
        {
            currentSelectingCharacterIndex = 0;
        }
        else if(MultiLanguageNovelController.Instance.Novel.ScenarioId.Contains("yuie"))
        {
            currentSelectingCharacterIndex = 1;
        }
        else if(MultiLanguageNovelController.Instance.Novel.ScenarioId.Contains("tomoyuki"))
        {
            currentSelectingCharacterIndex = 2;
        }

        Debug.Log(currentSelectingCharacterIndex);
    }

    void OnSave(string saveFileName)
    {
        ES2.Save(currentSelectingCharacterIndex, saveFileName + "&tag=route");
    }

    void OnDestroy()
    {
        SaveManager.Instance.OnIndividualLoad -= OnLoad;
        SaveManager.Instance.OnIndividualSave -= OnSave;
    }

    IEnumerator Start()
    {
        // Polls once per frame until the controller has created the novel, because the handlers
        // can only be attached after that.
        while(MultiLanguageNovelController.Instance.Novel == null) { yield return 0; }
        var novel = MultiLanguageNovelController.Instance.Novel;

        novel.OnEventCall += dict =>
        {
            if(dict.ContainsKey("kind"))
            {
                switch(dict["kind"])
                {
                    case "select_character":
                        showCharacterSelectionAtNextSelectionEvent = true;
                        SaveManager.Instance.NoInfoSave(MultiLanguageNovelController.Instance.Novel.Save(), -2);
                        break;
                    case "start":
                        // The novel stays paused until the chapter start panel calls back, which
                        // resumes it and writes an autosave.
                        MultiLanguageNovelController.Instance.Novel.Pause();
                        var start = ralviRenTools.AddChild(ralviRenRoot.Root, chapterStartPanelPrefab);
                        start.GetComponent<TaltalioChapterStartPanel>().Set(dict["subject"], dict["body"], () =>
                        {
                            MultiLanguageNovelController.Instance.Novel.Play();
                            SaveManager.Instance.AutoSave(MultiLanguageNovelController.Instance.Novel.Save(1));
                        });
                        break;
                    case "end":
                        MultiLanguageNovelController.Instance.Novel.Pause();
                        var end = ralviRenTools.AddChild(ralviRenRoot.Root, chapterEndPanelPrefab);
                        end.GetComponent<TaltalioChapterEndPanel>().Set(dict["subject"], dict["body"], () =>
                        {
                            MultiLanguageNovelController.Instance.Novel.Play();
                        });
                        break;

                    case "terminal":
                        // No resume callback is passed here, so the novel stays paused after the
                        // terminal panel appears.
                        MultiLanguageNovelController.Instance.Novel.Pause();
                        ralviRenTools.AddChild(ralviRenRoot.Root, terminalPanelPrefab);
                        break;
                }
            }
        };

        novel.OnSelectStart += options =>
        {
            if(showCharacterSelectionAtNextSelectionEvent)
            {
                OnCharacterSelection(options);
            }
            else
            {
                OnOrdinarySelection(options);
            }
        };
    }

    void OnOrdinarySelection(IEnumerable<Bravonex.Scenario.Option> options)
    {
        var go = ralviRenTools.AddChild(ralviRenRoot.Root, selectionPanelPrefab);
        go.GetComponent<TaltalioSelectionPanel>().SetOptions(options);
    }

    void OnCharacterSelection(IEnumerable<Bravonex.Scenario.Option> options)
    {
        var go = ralviRenTools.AddChild(ralviRenRoot.Root, characterSelectionPrefab);
        go.GetComponent<TaltalioCharacterSelection>().SetOptions(options, index =>
            {
                // The index passed back by the character panel becomes the route and is written
                // with the next individual save.
                currentSelectingCharacterIndex = index;
            });
        showCharacterSelectionAtNextSelectionEvent = false;
    }
}
