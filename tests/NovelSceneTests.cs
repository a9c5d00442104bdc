/*
 * Drives the "Novel" scene through the Game harness with the server off, covering the chapter
 * start and its life charge, choices, saving and loading, language reload, the menu, the backlog
 * and continuing from the auto-save. The helpers build on one another: Open loads the scene and
 * waits for a fully faded-in chapter-start panel, and StartChapter closes that panel. TapUntil
 * clicks the story, and ToPrologueEnd and ToYuiesChapter chain these steps into longer routes.
 * State crosses scene loads through BaseNovelController's static Jump, JumpScenarioName, Load and
 * SaveSlot, and through the SaveManager and ConfigCenter instances, which the tests set before
 * Open. The reload tests keep the old controller and wait until it reads as destroyed and a new
 * Instance has a Novel.
 */
using System;
using System.Linq;
using NovelData;
using NovelUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class NovelSceneTests
    {
        /// <summary>
        /// This property is read through the current controller on every call, so after a reload it
        /// follows the new controller; callers check that Instance is non-null first.
        /// </summary>
        static NovelManager Novel { get { return MultiLanguageNovelController.Instance.Novel; } }

        static string TextOf(string path) { return Engine.Find(path).GetComponent<Text>().text; }

        /// <summary>The "Novel" scene up to its first chapter-start panel, shown whole.</summary>
        static void Open(Game game)
        {
            game.Load("Novel");
            // Frames at the player's pace while the story loads on worker threads, as the scene's
            // one-second status check expects.
            Assert.True(Engine.StepUntil(() => MultiLanguageNovelController.Instance != null && MultiLanguageNovelController.Instance.Novel != null, 300, 1 / 30f, 33));
            // An alpha of 1 marks the end of the panel's fade-in, and the tests wait for it before
            // pressing the panel's buttons.
            Assert.True(game.Until(() => game.Find("ChapterStartPanel(Clone)") != null && Object.FindObjectsOfType<TaltalioDialogBase>().FirstOrDefault().GetComponent<CanvasGroup>().alpha == 1));
        }

        /// <summary>Taps the story (no panel open) until the condition holds.</summary>
        static void TapUntil(Game game, Func<bool> condition)
        {
            Assert.True(game.Until(() =>
            {
                if (condition()) return true;
                // Taps only while no modal panel is open, so a tap never lands on a panel, and
                // only on every tenth frame, so the condition is checked on the frames in between.
                if (Object.FindObjectsOfType<ModalPanelBase>().FirstOrDefault() == null && Time.frameCount % 10 == 0) game.Click("Novel");
                return false;
            }));
        }

        /// <summary>Clicks a button of a panel and waits until that panel has gone.</summary>
        static void ClickAndClose(Game game, string panel, string button)
        {
            game.Click(button);
            // Waits for the panel to be gone, so the next Find or click does not hit the closing
            // panel.
            Assert.True(game.Until(() => game.Find(panel) == null));
        }

        static void StartChapter(Game game) { ClickAndClose(game, "ChapterStartPanel(Clone)", "ChapterStartPanel(Clone)/StartButton"); }

        [Fact]
        public void NewGameStartsAtTheChapterStartWithTheNameAndConfigAndRecordsEachLineRead()
        {
            using (var game = new Game(server: false))
            {
                ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, "Taro");
                ConfigCenter.Instance.SetFloatField(ConfigCenter.WindowOpacity, 0.3f);
                Open(game);
                Assert.Equal("Prologue", TextOf("ChapterStartPanel(Clone)/Title"));
                Assert.Equal("12", Novel.Meta["wordCount"]);
                StartChapter(game);
                Assert.Equal(SaveStructure.GeneralSaveData.InitialLife - 50, SaveManager.Instance.CurrentLife);
                Assert.True(game.Until(() => Novel.WordId == 1));
                Assert.Equal("Good morning, Taro. Today the new term begins.", Novel.Text);
                Assert.Equal(0.3f, Novel.WindowOpacity);
                Assert.NotNull(LanmeTia.Novel.GUI.NovelTexture.Instance.GetComponent<RawImage>().texture);
                Assert.Equal(1, SaveManager.Instance.ReadCount());
            }
        }

        [Fact]
        public void JumpStartsAtTheNamedScript()
        {
            using (var game = new Game(server: false))
            {
                // Setting these statics before the load makes the scene start at the named script,
                // for which the test expects ScenarioID "yuie".
                BaseNovelController.Jump = true;
                BaseNovelController.JumpScenarioName = "yuie1";
                Open(game);
                Assert.Equal("yuie", MultiLanguageNovelController.Instance.ScenarioID);
                Assert.Equal("Yuie, chapter 1", TextOf("ChapterStartPanel(Clone)/Title"));
            }
        }

        [Fact]
        public void ALanguageChangeReloadsThatLanguagesIndexAtTheSameLine()
        {
            using (var game = new Game(server: false))
            {
                Open(game);
                StartChapter(game);
                TapUntil(game, () => Novel.WordId == 2);
                var controller = MultiLanguageNovelController.Instance;
                ConfigCenter.Instance.SetStringField(ConfigCenter.Language, "ja");
                controller.ChangeLaunguageAndReload();
                Assert.True(game.Until(() => !controller && MultiLanguageNovelController.Instance != null && Novel != null && Novel.WordId == 2));
                Assert.Equal("タルタリオ", Novel.Meta["title"]);
                Assert.Equal("どの道で学校へ行く？", Novel.Text);
            }
        }

        [Fact]
        public void ATapAdvancesUnlessTheMenuTookItOnce()
        {
            using (var game = new Game(server: false))
            {
                Open(game);
                StartChapter(game);
                TapUntil(game, () => Novel.WordId == 2);
                NovelProceedingGatekeeper.Instance.OnceOnPressOverride = () => { };
                game.Click("Novel");
                game.Frames(30);
                Assert.Equal(2, Novel.WordId);
                Assert.Null(game.Find("SelectionPanel(Clone)"));
                TapUntil(game, () => game.Find("SelectionPanel(Clone)") != null);
            }
        }

        /// <summary>The prologue through the park, up to its chapter-end panel.</summary>
        static void ToPrologueEnd(Game game)
        {
            Open(game);
            StartChapter(game);
            TapUntil(game, () => game.Find("SelectionPanel(Clone)") != null);
            // Reads the texts of the Text components whose parent is a choice item, in the order
            // FindObjectsOfType returns them.
            var items = Object.FindObjectsOfType<Text>().Where(t => t.transform.parent.name == "SelectionItem(Clone)").Select(t => t.text);
            Assert.Equal(new[] { "By the station", "Through the park" }, items);
            // Waits until no touch-block screen remains before clicking a choice; the tests do the
            // same before clicking every newly shown list.
            Assert.True(game.Until(() => Object.FindObjectsOfType<ralviRenTouchBlockScreen>().Length == 0));
            ClickAndClose(game, "SelectionPanel(Clone)", "Through the park");
            TapUntil(game, () => game.Find("ChapterEndPanel(Clone)") != null);
        }

        [Fact]
        public void APassportStartsTheChapterFree()
        {
            using (var game = new Game(server: false))
            {
                SaveManager.Instance.OnBoughtNonConsumable("passport1");
                Open(game);
                StartChapter(game);
                Assert.Equal(SaveStructure.GeneralSaveData.InitialLife, SaveManager.Instance.CurrentLife);
            }
        }

        [Fact]
        public void ShortOfLifeWithTheBonusDueOffersTheRoulette()
        {
            using (var game = new Game(server: false))
            {
                // ConsumptLife(CurrentLife - 49) leaves exactly 49 life, one below the charge of
                // 50. For example, 300 minus 251 leaves 49.
                SaveManager.Instance.ConsumptLife(SaveManager.Instance.CurrentLife - 49);
                Open(game);
                game.Click("ChapterStartPanel(Clone)/StartButton");
                // With the daily bonus due, a start without enough life opens the bonus panel,
                // keeps the chapter-start panel and charges nothing.
                Assert.True(game.Until(() => game.Find("DailyBonusPanel(Clone)/StartButton") != null));
                Assert.NotNull(game.Find("ChapterStartPanel(Clone)"));
                Assert.Equal(49, SaveManager.Instance.CurrentLife);
            }
        }

        [Fact]
        public void ShortOfLifeWithoutTheBonusDueSaysNoJewel()
        {
            using (var game = new Game(server: false))
            {
                // GainDailyBonusInLife(0) takes today's bonus while adding no life, so the bonus
                // is no longer due and the no_jewel message appears instead of the bonus panel.
                SaveManager.Instance.GainDailyBonusInLife(0);
                SaveManager.Instance.ConsumptLife(SaveManager.Instance.CurrentLife - 49);
                Open(game);
                game.Click("ChapterStartPanel(Clone)/StartButton");
                Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == LULocalization.Get("no_jewel"))));
                Assert.Null(game.Find("DailyBonusPanel(Clone)"));
                Assert.NotNull(game.Find("ChapterStartPanel(Clone)"));
            }
        }

        [Fact]
        public void TheChapterEndShowsTheShareOfTheWordCountRead()
        {
            using (var game = new Game(server: false))
            {
                ToPrologueEnd(game);
                Assert.Equal(4, SaveManager.Instance.ReadCount());
                // Shows 4 lines read of 12 as the percentage "33" and as 0.33 on the slider.
                Assert.Equal("33", TextOf("ChapterEndPanel(Clone)/Progress"));
                Assert.Equal(0.33f, Engine.Find("ChapterEndPanel(Clone)/ProgressBar").GetComponent<Slider>().value);
            }
        }

        /// <summary>The prologue, then Yuie from the character select, up to her chapter's start.</summary>
        static void ToYuiesChapter(Game game)
        {
            ToPrologueEnd(game);
            Assert.True(game.Until(() => Object.FindObjectsOfType<TaltalioDialogBase>().FirstOrDefault().GetComponent<CanvasGroup>().alpha == 1));
            ClickAndClose(game, "ChapterEndPanel(Clone)", "ChapterEndPanel(Clone)/NextButton");
            TapUntil(game, () => game.Find("CharacterSelection(Clone)") != null);
            Assert.True(SaveManager.Instance.IsIndividualDataExist(-2));
            Assert.True(game.Until(() => Object.FindObjectsOfType<ralviRenTouchBlockScreen>().Length == 0));
            game.Click("Yuie");
            Assert.True(game.Until(() => game.Find("CharacterSelectionDetail(Clone)/Name") != null));
            Assert.Equal("A character of the story.", TextOf("CharacterSelectionDetail(Clone)/Description"));
            game.Frames(30);
            ClickAndClose(game, "CharacterSelection(Clone)", "CharacterSelectionDetail(Clone)/SelectButton");
            Assert.True(game.Until(() => game.Find("ChapterStartPanel(Clone)") != null));
            Assert.Equal("Yuie, chapter 1", TextOf("ChapterStartPanel(Clone)/Title"));
            // Yuie is the option at index 1 in the selection.
            Assert.Equal(1, Object.FindObjectsOfType<TaltalioSelectionExtension>().FirstOrDefault().currentSelectingCharacterIndex);
            Assert.True(game.Until(() => Object.FindObjectsOfType<TaltalioDialogBase>().FirstOrDefault().GetComponent<CanvasGroup>().alpha == 1));
            StartChapter(game);
        }

        [Fact]
        public void CharacterSelectSavesSlotMinus2ThatTheEndingReturnsTo()
        {
            using (var game = new Game(server: false))
            {
                ToYuiesChapter(game);
                TapUntil(game, () => game.Find("ChapterEndPanel(Clone)") != null);
                Assert.True(game.Until(() => Object.FindObjectsOfType<TaltalioDialogBase>().FirstOrDefault().GetComponent<CanvasGroup>().alpha == 1));
                ClickAndClose(game, "ChapterEndPanel(Clone)", "ChapterEndPanel(Clone)/NextButton");
                Assert.True(game.Until(() => game.Find("EndingPanel(Clone)") != null));
                var controller = MultiLanguageNovelController.Instance;
                game.Click("Character select");
                Assert.True(BaseNovelController.Load);
                Assert.Equal(-2, BaseNovelController.SaveSlot);
                Assert.True(game.Until(() => !controller && MultiLanguageNovelController.Instance != null && Novel != null));
                Assert.False(BaseNovelController.Load);
                Assert.True(game.Until(() => Novel.ScenarioId == "common"));
            }
        }
    
        [Fact]
        public void AReceiverSceneShowsOneSimplePanelWhoseItemGoesOn()
        {
            using (var game = new Game(server: false))
            {
                // Builds a minimal scene from markup: a novel texture, the controller, and a
                // selection receiver that uses the ChoicePanel resource as its panel.
                Views.Create("<GameObject name='Scene'><RectTransform /><RawImage /><NovelTexture /><MultiLanguageNovelController />"
                    + "<BaseSelectionReceiver selectionPanelPrefab='res:NovelScene/ChoicePanel' novelController='@' /></GameObject>");
                Assert.True(game.Until(() => NovelController.Instance.Novel != null && Novel.WordId == 1));
                // Advances by calling Novel.Next on every tenth frame instead of clicking, until
                // the choice panel appears.
                Assert.True(game.Until(() => { if (Time.frameCount % 10 == 0) Novel.Next(); return game.Find("ChoicePanel(Clone)") != null; }));
                Assert.Single(Object.FindObjectsOfType<SelectionPanel>());
                game.Click("By the station");
                Assert.True(game.Until(() => Novel.WordId == 3));
                Assert.Null(game.Find("ChoicePanel(Clone)"));
            }
        }

        [Fact]
        public void TheMenuSlidesInTakesTheNextTapToCloseAndItsTitleButtonAsksFirst()
        {
            using (var game = new Game(server: false))
            {
                Open(game);
                StartChapter(game);
                var sideMenu = game.Find("SideMenu").GetComponent<CanvasGroup>();
                game.Click("Menu");
                Assert.False(game.Find("MenuButton").GetComponent<Button>().interactable);
                Assert.True(game.Until(() => sideMenu.alpha == 1 && game.Find("NovelButtons").GetComponent<CanvasGroup>().alpha == 0));
                // While the menu is open, a tap on the story only closes the menu, so WordId stays
                // 1.
                game.Click("Novel");
                Assert.True(game.Until(() => sideMenu.alpha == 0 && game.Find("NovelButtons").GetComponent<CanvasGroup>().alpha == 1));
                Assert.True(game.Find("MenuButton").GetComponent<Button>().interactable);
                Assert.Equal(1, Novel.WordId);

                game.Click("Menu");
                game.Click("SideMenu/TitleButton");
                // The title button asks for confirmation first, and the Title scene loads only
                // after OK.
                Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == LULocalization.Get("title_confirmation"))));
                game.Click(LULocalization.Get("OK"));
                Assert.True(game.Until(() => Engine.LoadedSceneName == "Title"));
            }
        }

        [Fact]
        public void SaveWritesTheSlotRowAndLoadStartsTheSceneFromIt()
        {
            using (var game = new Game(server: false))
            {
                Open(game);
                StartChapter(game);
                TapUntil(game, () => Novel.WordId == 2);
                game.Frames(60);
                game.Click("Menu");
                game.Click("SideMenu/SaveButton");
                Assert.True(game.Until(() => game.Find("SaveLoadPanel(Clone)/SaveImage") != null));
                Assert.Null(game.Find("SaveLoadPanel(Clone)/LoadImage"));
                // The three save rows are titled 01 to 03. The row "02" maps to save index 1, so
                // IndividualSaveInformation(1) holds the save and index 0 stays empty.
                var rows = Object.FindObjectsOfType<Button>().Where(b => b.name == "SaveSlotItem(Clone)").ToArray();
                Assert.Equal(new[] { "01", "02", "03" }, rows.Select(r => r.transform.Find("Title").GetComponent<Text>().text));
                Assert.True(game.Until(() => Object.FindObjectsOfType<ralviRenTouchBlockScreen>().Length == 0));
                game.Click("02");
                Assert.Equal("Which way do you walk to school?", rows[1].transform.Find("Body").GetComponent<Text>().text);
                Assert.NotEqual("", rows[1].transform.Find("Date").GetComponent<Text>().text);
                // The saved thumbnail is a sprite 120 pixels wide.
                Assert.Equal(120, rows[1].transform.Find("Image").GetComponent<Image>().sprite.texture.width);
                Assert.Equal("Narrator", SaveManager.Instance.IndividualSaveInformation(1).Speaker);
                Assert.Null(SaveManager.Instance.IndividualSaveInformation(0));
                ClickAndClose(game, "SaveLoadPanel(Clone)", "SaveLoadPanel(Clone)/CloseButton");

                game.Click("SideMenu/LoadButton");
                Assert.True(game.Until(() => game.Find("SaveLoadPanel(Clone)/LoadImage") != null && Object.FindObjectsOfType<ralviRenTouchBlockScreen>().Length == 0));
                // On the load screen only the saved slot has a body text, and the other two are
                // empty.
                Assert.Equal(new[] { "", "Which way do you walk to school?", "" }, Object.FindObjectsOfType<Text>().Where(t => t.name == "Body").Select(t => t.text));
                game.Click("01");
                game.Frames(5);
                Assert.False(BaseNovelController.Load);
                var controller = MultiLanguageNovelController.Instance;
                game.Click("02");
                // Loading row 02 sets SaveSlot to 1, the same zero-based index as the save.
                Assert.Equal(1, BaseNovelController.SaveSlot);
                Assert.True(game.Until(() => !controller && MultiLanguageNovelController.Instance != null && Novel != null && Novel.ScenarioId == "common"));
                Assert.False(BaseNovelController.Load);
            }
        }

        [Fact]
        public void StatusShowsLifeTheBonusCountdownAndTheScenariosPassportAndTheSceneAutoSaves()
        {
            using (var game = new Game(server: false))
            {
                SaveManager.Instance.GainDailyBonusInLife(0);
                SaveManager.Instance.OnBoughtNonConsumable("passport0");
                BaseNovelController.Jump = true;
                BaseNovelController.JumpScenarioName = "cain1";
                Open(game);
                Assert.Equal(SaveManager.Instance.CurrentLife.ToString(), TextOf("Status/Points/Life"));
                // The countdown to the next bonus is formatted as two-digit hours, minutes and
                // seconds.
                Assert.Matches("^\\d\\d:\\d\\d:\\d\\d$", TextOf("Status/Points/NextBonus"));
                Assert.True(game.Until(() => game.Find("Status/Passport").GetComponent<CanvasGroup>().alpha == 1));
                // With passport0 bought and the scenario started as cain1, the passport group
                // fades in, the silver pass is white, and the life points group is hidden.
                Assert.Equal(Color.white, game.Find("Status/Passport/SilverPass").GetComponent<Image>().color);
                Assert.Equal(0, game.Find("Status/Points").GetComponent<CanvasGroup>().alpha);
            }
        }

        [Fact]
        public void APauseAndResumeWhileTheStoryLoadsThrowNothing()
        {
            using (var game = new Game(server: false))
            {
                game.Load("Novel");
                // Pausing and resuming during the background load must not break it: the Novel
                // still appears and no exception is logged.
                Engine.Pause(true);
                Engine.Pause(false);
                Assert.True(Engine.StepUntil(() => MultiLanguageNovelController.Instance.Novel != null, 300, 1 / 30f, 33));
                Assert.Empty(Engine.Exceptions);
            }
        }

        /// <summary>
        /// Each expected log entry is the speaker, a CRLF, then the line. These tests set no user
        /// name, so the greeting has an empty name before the comma.
        /// </summary>
        const string Morning = "Narrator\r\nGood morning, . Today the new term begins.", WhichWay = "Narrator\r\nWhich way do you walk to school?";

        [Fact]
        public void TheMenusBacklogListsTheLinesReadPreviewsTheCurrentOneAndATapJumpsBack()
        {
            using (var game = new Game(server: false))
            {
                Open(game);
                StartChapter(game);
                TapUntil(game, () => Novel.WordId == 2);
                game.Click("Menu");
                game.Click("Backlog");
                var preview = game.Find("BacklogPreview").GetComponent<RawImage>();
                Assert.True(game.Until(() => preview.texture != null && Object.FindObjectsOfType<ralviRenTouchBlockScreen>().Length == 0));
                // Sorts the rows by anchored y, highest first, so the entries read top to bottom
                // in story order.
                var items = Object.FindObjectsOfType<Button>().Where(b => b.name == "BackLogItem(Clone)").OrderByDescending(b => b.GetComponent<RectTransform>().anchoredPosition.y);
                Assert.Equal(new[] { Morning, WhichWay }, items.Select(b => b.GetComponent<Text>().text));
                game.Click(Morning);
                Assert.True(game.Until(() => game.Find("BackLogPanel(Clone)") == null && Novel.WordId == 1 && Novel.MainThread.Backlog == null));
                Assert.Null(preview.texture);
            }
        }

        [Fact]
        public void TheLogListsTheLinesReadInOrderAndHoldsTheStoryUntilClosed()
        {
            using (var game = new Game(server: false))
            {
                Open(game);
                StartChapter(game);
                TapUntil(game, () => Novel.WordId == 2);
                game.Click("Log");
                Assert.True(game.Until(() => game.Find("PastOnlyBacklogPanel(Clone)") != null && Object.FindObjectsOfType<ralviRenTouchBlockScreen>().Length == 0));
                var content = game.Find("PastOnlyBacklogPanel(Clone)/ScrollView/Content").transform;
                Assert.Equal(new[] { Morning, WhichWay }, content.Cast<Transform>().Select(t => t.GetComponent<Text>().text));
                // A tap while the log is open does not advance the story, so no choice panel
                // appears until the log is closed.
                game.Click("Novel");
                game.Frames(30);
                Assert.Null(game.Find("SelectionPanel(Clone)"));
                ClickAndClose(game, "PastOnlyBacklogPanel(Clone)", "PastOnlyBacklogPanel(Clone)/CloseButton");
                TapUntil(game, () => game.Find("SelectionPanel(Clone)") != null);
            }
        }

        [Fact]
        public void ContinueTwiceKeepsTheAutoSavesLineAndChargesNothing()
        {
            using (var game = new Game(server: false))
            {
                ToYuiesChapter(game);
                TapUntil(game, () => Novel.WordId == 9);
                var life = SaveManager.Instance.CurrentLife;
                for (int i = 0; i < 2; i++)
                {
                    BaseNovelController.Load = true;
                    BaseNovelController.SaveSlot = SaveManager.AutoSaveLoadNumber;
                    game.Load("Novel");
                    Assert.True(game.Until(() => Novel != null && Novel.WordId == 9));
                    game.Frames(60);
                    Assert.Null(game.Find("ChapterStartPanel(Clone)"));
                }
                Assert.Equal(life, SaveManager.Instance.CurrentLife);
            }
        }
    }
}
