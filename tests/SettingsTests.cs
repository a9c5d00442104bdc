/*
 * Tests the settings panel opened from the title scene, along with localization. The Saved helpers
 * read config.dat through ES2Reader, which shows what reached disk apart from ConfigCenter's
 * values in memory. Tests drive controls by path through ScreenText and game.Click. They then
 * compare memory and file at the moments a save should happen: when the panel closes, when the
 * game quits and when defaults are reset. The last tests cover how the first run picks a language
 * and how texts fall back.
 */
using System.Linq;
using NovelData;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Each helper opens config.dat again and reads one typed dictionary, "floatdict",
        /// "booldict" or "stringdict", then indexes it by key. A key that was never saved therefore
        /// throws.
        /// </summary>
        static float SavedFloat(string key) { using (var r = ES2Reader.Create("config.dat")) return r.ReadDictionary<string, float>("floatdict")[key]; }
        static bool SavedBool(string key) { using (var r = ES2Reader.Create("config.dat")) return r.ReadDictionary<string, bool>("booldict")[key]; }
        static string SavedString(string key) { using (var r = ES2Reader.Create("config.dat")) return r.ReadDictionary<string, string>("stringdict")[key]; }

        /// <summary>The title scene with a saved name, and the settings panel opened as the title's popup menu opens it.</summary>
        static GameObject OpenSettings(Game game)
        {
            ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, "Aki");
            game.Load("Title");
            game.Frames(1);
            // Builds the popup menu under the root by hand and calls its settings handler, the
            // same entry the title's menu uses.
            var menu = new GameObject("TitlePopupMenuPanel");
            menu.AddComponent<RectTransform>();
            menu.transform.SetParent(ralviRenRoot.Root.transform);
            menu.AddComponent<TitlePopupMenuPanel>().OnSettingsButton();
            var panel = game.Find("SettingsPanel(Clone)");
            // The panel fades in, so the test waits until its CanvasGroup is fully opaque.
            Assert.True(game.Until(() => panel.GetComponent<CanvasGroup>().alpha == 1));
            // Opening settings removes the popup menu.
            Assert.Null(game.Find("TitlePopupMenuPanel"));
            return panel;
        }

        [Fact]
        public void ControlsWriteTheConfigWhichIsSavedWhenThePanelCloses()
        {
            using (var game = new Game(server: false))
            {
                OpenSettings(game);
                Assert.Equal(0.5f, game.Find("BGM/Slider").GetComponent<Slider>().value);
                // The side that is already chosen is not interactable, so a disabled On button
                // means comments start enabled.
                Assert.False(game.Find("Comment/Switch/On").GetComponent<Button>().interactable);

                var rows = new[] { "AutoPlay", "MessageSpeed", "WindowOpacity", "Voice", "BGM", "SE" };
                var keys = new[] { ConfigCenter.AutoPlaySpeed, ConfigCenter.MessageSpeed, ConfigCenter.WindowOpacity, ConfigCenter.VoiceVolume, ConfigCenter.BGMVolume, ConfigCenter.SEVolume };
                // Row i is set to 0.1 × (i + 1), from AutoPlay at 0.1 up to SE at 0.6. Each row
                // pairs with the key at the same index in keys.
                for (int i = 0; i < rows.Length; i++) Assert.True(ScreenText.Slide(rows[i] + "/Slider", 0.1f * (i + 1)));
                foreach (var set in new[] { "Comment", "Movie", "Push" }) game.Click(set + "/Switch/Off");
                Assert.True(ScreenText.Type("Name/Field", "Mio"));

                // The comparison is to 3 decimal places, since slider floats such as 0.3 need not
                // match exactly.
                for (int i = 0; i < keys.Length; i++) Assert.Equal(0.1f * (i + 1), ConfigCenter.Instance.GetFloatField(keys[i]), 3);
                Assert.False(ConfigCenter.Instance.GetBoolField(ConfigCenter.CommentEnable) || ConfigCenter.Instance.GetBoolField(ConfigCenter.MovieEnable) || ConfigCenter.Instance.GetBoolField(ConfigCenter.PushEnable));
                Assert.False(game.Find("Comment/Switch/Off").GetComponent<Button>().interactable);
                Assert.Equal("Mio", ConfigCenter.Instance.GetStringField(ConfigCenter.UserName));
                // While the panel is open the file still holds the default 0.5, because the
                // controls change only memory.
                Assert.Equal(0.5f, SavedFloat(ConfigCenter.BGMVolume));

                game.Click("CloseButton");
                Assert.True(game.Until(() => game.Find("SettingsPanel(Clone)") == null));
                // Closing the panel writes every changed value to the file.
                for (int i = 0; i < keys.Length; i++) Assert.Equal(0.1f * (i + 1), SavedFloat(keys[i]), 3);
                Assert.False(SavedBool(ConfigCenter.CommentEnable) || SavedBool(ConfigCenter.MovieEnable) || SavedBool(ConfigCenter.PushEnable));
                Assert.Equal("Mio", SavedString(ConfigCenter.UserName));
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void AValueSetWhileThePanelIsOpenIsSavedWhenTheGameQuits()
        {
            using (var game = new Game(server: false))
            {
                OpenSettings(game);
                Assert.True(ScreenText.Slide("BGM/Slider", 0.3f));
                // Quitting with the panel still open must also write the slider's value.
                Engine.Quit();
                Assert.Equal(0.3f, SavedFloat(ConfigCenter.BGMVolume), 3);
            }
        }

        [Fact]
        public void LanguageListSwitchesTheTextsAndResetAsksThenRestoresDefaultsKeepingNameAndLanguage()
        {
            using (var game = new Game(server: false))
            {
                var panel = OpenSettings(game);
                // The label is captured before the language changes so the test can see it update
                // in place.
                var resetLabel = game.Find("ResetButton/Label").GetComponent<Text>();
                Assert.Equal("Reset", resetLabel.text);
                Assert.Equal("header_en", game.Find("Header").GetComponent<Image>().sprite.name);
                // A text of the title screen under the same root.
                var titleLabel = Views.Create("<GameObject name='TitleLabel'><Text /><LocalizedText key='settings_close' /></GameObject>", ralviRenRoot.Root.transform);
                // The button opens a language list. Clicking its "日本語" entry sets the language to
                // "ja".
                game.Click("LanguageButton");
                Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == "Select your language")));
                game.Click("日本語");
                Assert.Equal("ja", ConfigCenter.Instance.GetStringField(ConfigCenter.Language));
                Assert.Equal("リセット", resetLabel.text);
                // Text outside the panel, built with a LocalizedText key, is updated as well.
                Assert.Equal("閉じる", titleLabel.GetComponent<Text>().text);
                Assert.Equal("header_ja", game.Find("Header").GetComponent<Image>().sprite.name);

                ScreenText.Slide("BGM/Slider", 0.9f);
                game.Click("Push/Switch/Off");
                ScreenText.Type("Name/Field", "Mio");
                // Reset asks first. Until OK is clicked the values stay as set, so BGM is still
                // 0.9.
                game.Click("ResetButton");
                Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == LULocalization.Get("setting_reset"))));
                Assert.Equal(0.9f, ConfigCenter.Instance.GetFloatField(ConfigCenter.BGMVolume));
                game.Click(LULocalization.Get("OK"));

                // After OK, BGM and Push return to their defaults. The name and language are kept,
                // and all of it is saved.
                Assert.Equal(0.5f, ConfigCenter.Instance.GetFloatField(ConfigCenter.BGMVolume));
                Assert.Equal(0.5f, game.Find("BGM/Slider").GetComponent<Slider>().value);
                Assert.True(ConfigCenter.Instance.GetBoolField(ConfigCenter.PushEnable));
                Assert.False(game.Find("Push/Switch/On").GetComponent<Button>().interactable);
                Assert.Equal("Mio", SavedString(ConfigCenter.UserName));
                Assert.Equal("ja", SavedString(ConfigCenter.Language));
                Assert.Equal(0.5f, SavedFloat(ConfigCenter.BGMVolume));
                // Unity's bool conversion on an Object is true while it is not destroyed, so the
                // panel stays open after a reset.
                Assert.True(panel);
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void FirstRunTakesTheSystemLanguageAndTextsFallBackToEnglishWithArguments()
        {
            using (var game = new Game(server: false))
            {
                // The system language is changed before the first load. The finally block restores
                // English so later tests start alike.
                Application.systemLanguage = SystemLanguage.French;
                try
                {
                    game.Load("Splash");
                    // With no server the splash shows a network error, and its text is in English
                    // while the saved language is fr.
                    Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == "A network error occurred. Please try again.")));
                    Assert.Equal("fr", SavedString(ConfigCenter.Language));
                    // Keys present in French read in French, and a key given an argument has "30"
                    // put into its text.
                    Assert.Equal("Réinitialiser", LULocalization.Get("settings_reset"));
                    Assert.Equal("You got 30 jewels!", LULocalization.Get("jewel_gain", "30"));
                    LULocalization.SetLanguage("ja");
                    Assert.Equal("ジュエルを30個獲得しました！", LULocalization.Get("jewel_gain", "30"));
                }
                finally { Application.systemLanguage = SystemLanguage.English; }
            }
        }

        [Fact]
        public void FirstRunTakesTheSystemsTraditionalChinese()
        {
            using (new Game(server: false))
            {
                Application.systemLanguage = SystemLanguage.ChineseTraditional;
                // Traditional Chinese maps to "zh-TW".
                try { Assert.Equal("zh-TW", LULocalization.GetLanguage()); }
                finally { Application.systemLanguage = SystemLanguage.English; }
            }
        }

        [Fact]
        public void FirstRunDefaultsReadAlikeWhereTheDecimalSeparatorIsAComma()
        {
            using (new Game(server: false))
            using (Game.CommaDecimals())
            {
                Assert.Equal(0.5f, ConfigCenter.Instance.GetFloatField(ConfigCenter.BGMVolume));
            }
        }

        [Fact]
        public void UnknownKeyReadsAsItself()
        {
            using (new Game(server: false))
            {
                // An unknown key reads as the key itself, with or without an argument.
                Assert.Equal("no_such_key", LULocalization.Get("no_such_key"));
                Assert.Equal("no_such_key", LULocalization.Get("no_such_key", "30"));
            }
        }
    }
}
