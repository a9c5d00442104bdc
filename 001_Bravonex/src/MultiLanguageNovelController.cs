/*
 * The novel controller of the "Novel" scene: plays the index of the language set in the config
 * (indexPathFormat with the language code, or defaultLanguage's index when that language has none)
 * and reloads the scene, from the point reached, when the language changes.
 */
using System.IO;
using NovelData;
using UnityEngine;

public class MultiLanguageNovelController : NovelController
{
    [SerializeField]
    private string remoteRoot = "http://localhost";

    [SerializeField]
    private string indexPathFormat = "taltalio/index_{0}.xml";

    [SerializeField]
    private string defaultLanguage = "en";

    /// <summary>
    /// The scene's controller, or null when the loaded scene has none.
    /// </summary>
    public static new MultiLanguageNovelController Instance {
        get {
            return NovelController.Instance as MultiLanguageNovelController;
        }
    }

    void Start()
    {
        LoadNovel(IndexPath, remoteRoot, null);
    }

    /// <summary>
    /// The index of the current language; an index that is not in the data folder falls back to
    /// defaultLanguage's.
    /// </summary>
    string IndexPath {
        get {
            var path = string.Format(indexPathFormat, ConfigCenter.Instance.GetStringField(ConfigCenter.Language));
            if (!File.Exists(Path.Combine(Application.dataPath, path))) {
                path = string.Format(indexPathFormat, defaultLanguage);
            }
            return path;
        }
    }

    /// <summary>
    /// Saves the current point as the auto save and loads the scene again from it, so that the
    /// novel and its panels start over the index of the language now set.
    /// </summary>
    public void ChangeLaunguageAndReload()
    {
        SaveManager.Instance.AutoSave(Novel.Save());
        Load = true;
        SaveSlot = SaveManager.AutoSaveLoadNumber;
        Application.LoadLevel(Application.loadedLevelName);
    }
}
