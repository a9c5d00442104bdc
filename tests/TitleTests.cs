using System.Linq;
using NovelData;
using NovelUI;
using ralviRen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class TitleTests
    {
        /// <summary>The title screen after its fade-in, for a user who has a name.</summary>
        static void TitleAfterFadeIn(Game game)
        {
            // With a name already set, the name input panel does not open.
            ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, "Taro");
            game.Load("Title");
            // The fade-in is done once no fading object is left.
            Assert.True(game.Until(() => Object.FindObjectsOfType<ralviRenScreenFading>().FirstOrDefault() == null));
        }

        [Fact]
        public void NewUserEntersANameThenAlbumFadesOutToTheAlbumScene()
        {
            using (var game = new Game())
            {
                // An empty scene stands in for Album so the title can load it; it is registered
                // only once.
                if (!Engine.SceneNames.Contains("Album")) Engine.RegisterScene("Album", () => { });
                game.Load("Title");
                var fading = Object.FindObjectsOfType<ralviRenScreenFading>().FirstOrDefault();
                Pointer.Click(fading.gameObject);
                Pointer.Click(fading.gameObject);
                Assert.True(game.Until(() => game.Find("NameInputPanel(Clone)/NameInput/Text") != null));
                // However often the fading object is clicked, only one name panel may open.
                Assert.Single(Object.FindObjectsOfType<RectTransform>(), t => t.name == "NameInputPanel(Clone)");
                Assert.Equal(LULocalization.Get("default_name"), game.Find("NameInput/Text").GetComponent<Text>().text);
                // Type returns true when it found the input and entered the text.
                Assert.True(ScreenText.Type("NameInput", "Taro"));
                game.Frames(1);
                game.Click("OKButton");
                Assert.True(game.Until(() => game.Find("NameInputPanel(Clone)") == null));

                game.Click("AlbumButton");
                Assert.True(game.Until(() => Engine.LoadedSceneName == "Album"));
                // After statics are reset, the name must still be read back from storage.
                Game.ResetStatics();
                Assert.Equal("Taro", ConfigCenter.Instance.GetStringField(ConfigCenter.UserName));
            }
        }

        [Fact]
        public void AnEmptyNameIsRefused()
        {
            using (var game = new Game())
            {
                game.Load("Title");
                Assert.True(game.Until(() => game.Find("NameInputPanel(Clone)/NameInput/Text") != null));
                // The label text is cleared directly; OK must then keep the panel open and save no
                // name.
                game.Find("NameInput/Text").GetComponent<Text>().text = "";
                game.Click("OKButton");
                game.Frames(30);
                Assert.NotNull(game.Find("NameInputPanel(Clone)"));
                Assert.Equal("", ConfigCenter.Instance.GetStringField(ConfigCenter.UserName));
            }
        }

        [Fact]
        public void WithAnAutoSaveNewGameAsksFirstAndContinueStartsTheNovelFromIt()
        {
            using (var game = new Game())
            {
                Engine.RegisterScene("Novel", () => { });
                // An auto save makes the start panel offer Continue, and no Load button.
                SaveManager.Instance.AutoSave("auto");
                TitleAfterFadeIn(game);
                game.Click("StartButton");
                game.Frames(1);
                Assert.NotNull(game.Find("NewGameOrContinuePanel(Clone)/ContinueButton"));
                Assert.Null(game.Find("NewGameOrContinuePanel(Clone)/LoadButton"));

                game.Click("NewGameButton");
                Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == LULocalization.Get("newgame_confirm_title"))));
                game.Click(LULocalization.Get("Cancel"));
                Assert.True(game.Until(() => Object.FindObjectsOfType<ralviRenDialog>().FirstOrDefault() == null));
                // Cancelling the new-game confirmation leaves the novel load flag unset.
                Assert.False(BaseNovelController.Load);

                game.Click("ContinueButton");
                Assert.True(BaseNovelController.Load);
                // Continue loads from the auto-save slot.
                Assert.Equal(SaveManager.AutoSaveLoadNumber, BaseNovelController.SaveSlot);
                // A click on the fading object lets the transition to the Novel scene go on.
                Pointer.Click(Object.FindObjectsOfType<ralviRenScreenFading>().FirstOrDefault().gameObject);
                Assert.True(game.Until(() => Engine.LoadedSceneName == "Novel"));
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void MenuOpensWithItsTweensAndClosesThemInReverse()
        {
            using (var game = new Game())
            {
                TitleAfterFadeIn(game);
                game.Click("MenuButton");
                var menu = game.Find("TitlePopupMenuPanel(Clone)");
                var tweens = menu.GetComponentsInChildren<TweenBase>();
                // The menu carries seven tweens; it is fully open once all of them have disabled
                // themselves.
                Assert.Equal(7, tweens.Length);
                Assert.True(game.Until(() => tweens.All(t => !t.enabled)));
                var settings = game.Find("SettingsButton").GetComponent<RectTransform>();
                var chara = game.Find("Chara").GetComponent<Image>();
                Assert.Equal(new Vector2(0, 120), settings.anchoredPosition);
                Assert.Equal(1f, chara.color.a);

                game.Click("CloseButton");
                Assert.True(game.Until(() => !menu));
                // Closing runs the tweens in reverse: the settings button slides back to x 520 and
                // the character fades to alpha 0.
                Assert.Equal(new Vector2(520, 120), settings.anchoredPosition);
                Assert.Equal(0f, chara.color.a);
                Assert.Empty(Engine.Exceptions);
            }
        }
    }
}
