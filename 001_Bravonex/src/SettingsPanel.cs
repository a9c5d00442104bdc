/*
 * Binds the settings screen's sliders, button sets and name field to values in
 * NovelData.ConfigCenter: Awake loads each stored value into its control and adds a listener that
 * writes changes back. The reset dialog restores defaults but keeps user name and language,
 * refreshes the controls and saves. The language dialog stores the chosen code and broadcasts
 * OnLanguageChange. On destroy settings are saved, and a changed language makes the multi-language
 * controller reload.
 */
using UnityEngine;
using LanmeTia;
using LanmeTia.Json;
using LanmeTia.Networking;
using LanmeTia.Billing;
using ralviRen;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
	[SerializeField] private Slider autoPlay;
	[SerializeField] private Slider messageSpeed;
	[SerializeField] private Slider windowOpacity;
	[SerializeField] private Slider voiceVolume;
	[SerializeField] private Slider bgmVolume;
	[SerializeField] private Slider seVolume;
	[SerializeField] private ralviRenButtonSet commentEnable;
	[SerializeField] private ralviRenButtonSet movieEnable;
	[SerializeField] private ralviRenButtonSet pushEnable;
	[SerializeField] private InputField name;

	[SerializeField] private AudioClip seConfirmation;

    // Use this for initialization
    private void Awake()
    {
#region load setting

        // Each value is set before its listener is added, so loading the value does not write it
        // straight back.
        autoPlay.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.AutoPlaySpeed);
        autoPlay.onValueChanged.AddListener( (f) => { NovelData.ConfigCenter.Instance.SetFloatField(NovelData.ConfigCenter.AutoPlaySpeed, f); } );

        messageSpeed.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.MessageSpeed);
        messageSpeed.onValueChanged.AddListener((f) => { NovelData.ConfigCenter.Instance.SetFloatField(NovelData.ConfigCenter.MessageSpeed, f); });

        windowOpacity.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.WindowOpacity);
        windowOpacity.onValueChanged.AddListener((f) => { NovelData.ConfigCenter.Instance.SetFloatField(NovelData.ConfigCenter.WindowOpacity, f); });

		voiceVolume.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.VoiceVolume);
		voiceVolume.onValueChanged.AddListener((f) => { NovelData.ConfigCenter.Instance.SetFloatField(NovelData.ConfigCenter.VoiceVolume, f); });

		bgmVolume.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.BGMVolume);
		bgmVolume.onValueChanged.AddListener((f) => { NovelData.ConfigCenter.Instance.SetFloatField(NovelData.ConfigCenter.BGMVolume, f); });

		seVolume.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.SEVolume);
		seVolume.onValueChanged.AddListener((f) => { NovelData.ConfigCenter.Instance.SetFloatField(NovelData.ConfigCenter.SEVolume, f); });

		// true maps to button set value 1 and false to 0; when the user changes it, any value
		// other than 1 is stored as false.
		commentEnable.Value = NovelData.ConfigCenter.Instance.GetBoolField (NovelData.ConfigCenter.CommentEnable) ? 1:0;
		// OnUserValueChanged is assigned rather than added to, so it replaces any handler set
		// earlier.
		commentEnable.OnUserValueChanged = ((b) => { NovelData.ConfigCenter.Instance.SetBoolField(NovelData.ConfigCenter.CommentEnable, b == 1); });

		movieEnable.Value = NovelData.ConfigCenter.Instance.GetBoolField (NovelData.ConfigCenter.MovieEnable) ? 1:0;
		movieEnable.OnUserValueChanged = ((b) => { NovelData.ConfigCenter.Instance.SetBoolField(NovelData.ConfigCenter.MovieEnable, b == 1); }); 
		
		pushEnable.Value = NovelData.ConfigCenter.Instance.GetBoolField (NovelData.ConfigCenter.PushEnable) ? 1:0;
		pushEnable.OnUserValueChanged = ((b) => { NovelData.ConfigCenter.Instance.SetBoolField(NovelData.ConfigCenter.PushEnable, b == 1); }); 

		// The name field is optional; without it the user name is neither shown nor edited on this
		// panel.
		if(name != null)
		{
	        name.text = NovelData.ConfigCenter.Instance.GetStringField(NovelData.ConfigCenter.UserName);
	        // The name is stored only when editing ends, not on each keystroke.
	        name.onEndEdit.AddListener((str) => { NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.UserName, str); });
		}

        languageOnAwake = NovelData.ConfigCenter.Instance.GetStringField(NovelData.ConfigCenter.Language);
#endregion
}


    /// <summary>
    /// Language read in Awake; OnDestroy compares against it to decide whether to reload.
    /// </summary>
    private string languageOnAwake;

    public void OnResetButton()
    {
        // The reset runs only if OK is pressed; Cancel leaves every setting as it was.
        new ralviRenDialogBuilder().SetBody(LULocalization.Get("setting_reset")).AddButton(LULocalization.Get("OK"), delegate
                                                                                        {
                // Name and language are read before the reset and written back after it, so a
                // reset keeps both.
                var userName = NovelData.ConfigCenter.Instance.GetStringField(NovelData.ConfigCenter.UserName);
                var userLanguage = NovelData.ConfigCenter.Instance.GetStringField(NovelData.ConfigCenter.Language);

                NovelData.ConfigCenter.Instance.ResetSettings();

                NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.UserName, userName);
                NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.Language, userLanguage);

                // Setting slider values here fires the listeners added in Awake, which write the
                // same defaults again before the save.
                autoPlay.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.AutoPlaySpeed);
                messageSpeed.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.MessageSpeed);
                windowOpacity.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.WindowOpacity);
                voiceVolume.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.VoiceVolume);
                bgmVolume.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.BGMVolume);
                seVolume.value = NovelData.ConfigCenter.Instance.GetFloatField(NovelData.ConfigCenter.SEVolume);
                commentEnable.Value = NovelData.ConfigCenter.Instance.GetBoolField(NovelData.ConfigCenter.CommentEnable)?1:0;
                movieEnable.Value = NovelData.ConfigCenter.Instance.GetBoolField(NovelData.ConfigCenter.MovieEnable)?1:0;
                pushEnable.Value = NovelData.ConfigCenter.Instance.GetBoolField(NovelData.ConfigCenter.PushEnable)?1:0;

                NovelData.ConfigCenter.Instance.SaveSettings();
                return true;
            }).AddCancelButton(LULocalization.Get("Cancel")).SetHorizontalButtonStyle().Build();
    }

    public void OnLauguageChangeButton()
    {
        // Each button stores a language code and broadcasts OnLanguageChange with it to every
        // object under the root, and objects without that method are skipped. Reloading the
        // content waits until this panel is destroyed.
        new ralviRenDialogBuilder().SetBody("Select your language").AddButton("English", delegate
                                                                            {
            NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.Language, "en");
            ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "en", SendMessageOptions.DontRequireReceiver);
            return true;
        }).AddButton("日本語", delegate
                     {
            NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.Language, "ja");
            ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "ja", SendMessageOptions.DontRequireReceiver);
            return true;
        }).AddButton("中文（简体）", delegate
                     {
				NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.Language, "zh-CN");
				ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "zh-CN", SendMessageOptions.DontRequireReceiver);
				return true;
        }).AddButton("中文（繁體）", delegate
                     {
			NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.Language, "zh-TW");
			ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "zh-TW", SendMessageOptions.DontRequireReceiver);
			return true;
        }).AddButton("한국어", delegate
                     {
            NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.Language, "ko");
            ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "ko", SendMessageOptions.DontRequireReceiver);
            return true;
        }).AddButton("Français", delegate
                     {
			NovelData.ConfigCenter.Instance.SetStringField(NovelData.ConfigCenter.Language, "fr");
			ralviRenRoot.Root.BroadcastMessage("OnLanguageChange", "fr", SendMessageOptions.DontRequireReceiver);
			return true;
		}).Build();
    }

    /// <summary>
    /// Settings are saved on every close, whether or not anything changed.
    /// </summary>
    private void OnDestroy()
    {
        NovelData.ConfigCenter.Instance.SaveSettings();
        // Only the final language is compared with the one read in Awake, so switching to another
        // language and back causes no reload. No reload happens either while
        // MultiLanguageNovelController.Instance is null.
        if (MultiLanguageNovelController.Instance != null &&
            languageOnAwake != NovelData.ConfigCenter.Instance.GetStringField(NovelData.ConfigCenter.Language))
        {
            MultiLanguageNovelController.Instance.ChangeLaunguageAndReload();
        }
    }
}
