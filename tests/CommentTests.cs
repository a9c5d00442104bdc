/*
 * Tests the in-novel comments against a Game whose server starts with the Comments JSON.
 * AtFirstLine registers, loads the Novel scene and presses the chapter start button until word 1
 * is showing. OpenWindow opens the comment window. Fetch reads the stored comments straight from
 * the server through NovelAPI, so the tests can compare what the UI shows with what was saved.
 * Register, Shows and the Game calls come from the harness.
 */
using System.Linq;
using LanmeTia.Json;
using LanmeTia.Novel.GUI;
using LanmeTia.Networking;
using NovelData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Tests.Game;

namespace Tests
{
    public class CommentTests
    {
        /// <summary>
        /// Comments 1 and 2 are on word 1, with styles flow and top; comment 3 is on word 4 and has
        /// no style.
        /// </summary>
        const string Comments = "{ \"comments\": ["
            + " { \"comment_id\": 1, \"scenario_id\": \"common\", \"word_id\": 1, \"body\": \"Hello\", \"style\": \"flow\" },"
            + " { \"comment_id\": 2, \"scenario_id\": \"common\", \"word_id\": 1, \"body\": \"Morning\", \"style\": \"top\" },"
            + " { \"comment_id\": 3, \"scenario_id\": \"common\", \"word_id\": 4, \"body\": \"Park!\" } ] }";

        static NovelManager Novel { get { return MultiLanguageNovelController.Instance.Novel; } }

        /// <summary>Registers as start-up does, opens the "Novel" scene and starts the chapter up to its first line.</summary>
        static void AtFirstLine(Game game)
        {
            Register(game);
            game.Load("Novel");
            // Both the start button and a fully faded-in dialog are awaited before the click.
            Assert.True(game.Until(() => game.Find("ChapterStartPanel(Clone)/StartButton") != null && Object.FindObjectsOfType<TaltalioDialogBase>().FirstOrDefault().GetComponent<CanvasGroup>().alpha == 1));
            game.Click("ChapterStartPanel(Clone)/StartButton");
            // WordId 1 with the start panel gone means the first line is on screen.
            Assert.True(game.Until(() => game.Find("ChapterStartPanel(Clone)") == null && Novel.WordId == 1));
        }

        /// <summary>Opens the comment window and waits until the novel view has shrunk.</summary>
        static void OpenWindow(Game game)
        {
            game.Click("CommentButton");
            // The touch blocker under NovelScreen is what appears once the window is open.
            Assert.True(game.Until(() => game.Find("NovelScreen/TouchBlockScreen(Clone)") != null));
        }

        static Comment[] Fetch(Game game)
        {
            Comment[] comments = null;
            // The callback fills comments asynchronously, so Until waits for it to run.
            NovelAPI.GetComment("common", true, d => comments = d.comment, null);
            Assert.True(game.Until(() => comments != null));
            return comments;
        }

        [Fact]
        public void TheLinesCommentsComeOutOnThePanelUntilTheSettingIsTurnedOff()
        {
            using (var game = new Game(serverData: Comments))
            {
                AtFirstLine(game);
                // Both comments of word 1 have to appear, not just the first.
                Assert.True(game.Until(() => Shows("Hello", "CommentPanel(Clone)") && Shows("Morning", "CommentPanel(Clone)")));
                game.Click("CommentEnableButton");
                Assert.False(ConfigCenter.Instance.GetBoolField(ConfigCenter.CommentEnable));
                // Checked with no frame stepped: turning the setting off removes the panel at
                // once.
                Assert.Null(game.Find("CommentPanel(Clone)"));
                game.Frames(2);
                // The true argument includes inactive children, so no hidden text may remain
                // either.
                Assert.Empty(Object.FindObjectsOfType<CommentPanel>().SelectMany(p => p.gameObject.GetComponentsInChildren<Text>(true)));
            }
        }

        [Fact]
        public void APostGoesWithItsStyleIntoTheListAndTappingTheViewResumes()
        {
            using (var game = new Game(serverData: Comments))
            {
                AtFirstLine(game);
                OpenWindow(game);
                Assert.False(Novel.MainThread.gameObject.activeSelf);
                Assert.True(Shows("Hello", "Content") && Shows("Morning", "Content"));
                // The style is chosen before typing so the post carries "top".
                game.Click("Style/Top");
                ScreenText.Type("InputRow/Field", "Nice day");
                game.Click("SendButton");
                Assert.True(game.Until(() => Shows("Nice day", "Content")));
                // The server copy is checked for the line's word_id and the chosen style, not only
                // the text.
                Assert.Contains(Fetch(game), c => c.word_id == 1 && c.body == "Nice day" && c.style == "top");
                game.Click("NovelScreen/TouchBlockScreen(Clone)");
                Assert.True(game.Until(() => game.Find("CommentInputPanel(Clone)") == null));
                // The novel view is back at full scale after the tap.
                Assert.Equal(Vector3.one, game.Find("NovelScreen").transform.localScale);
                Assert.True(Novel.MainThread.gameObject.activeSelf);
            }
        }

        [Fact]
        public void AReportedCommentLeavesTheListAndTheServer()
        {
            using (var game = new Game(serverData: Comments))
            {
                AtFirstLine(game);
                OpenWindow(game);
                game.Click("Hello");
                // The report is confirmed through the dialog's localized OK button.
                game.Click(LULocalization.Get("OK"));
                Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == LULocalization.Get("report_comment_success"))));
                Assert.True(game.Until(() => !Shows("Hello", "Content")));
                Assert.True(Shows("Morning", "Content"));
                // The reported comment is gone from the server as well as from the list.
                Assert.DoesNotContain(Fetch(game), c => c.body == "Hello");
            }
        }

        [Fact]
        public void ARefusedPostShowsTheErrorAndAddsNothing()
        {
            using (var game = new Game(serverData: Comments))
            {
                AtFirstLine(game);
                OpenWindow(game);
                // The field is left empty. The test expects the refusal to surface as the network
                // error text.
                game.Click("SendButton");
                Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == "ネットワークエラー")));
                // Still the two comments of word 1, so nothing was added to the list.
                Assert.Equal(2, game.Find("Content").transform.Cast<Transform>().Count());
                // The server still holds only the three seeded comments.
                Assert.Equal(3, Fetch(game).Length);
            }
        }

        [Fact]
        public void EachLineGetsOnlyItsOwnCommentsAlsoInTheNextScriptOfTheScenario()
        {
            using (var game = new Game(serverData: Comments))
            {
                AtFirstLine(game);
                Assert.True(game.Until(() => CommentController.Instance.CurrentCommentArray != null));
                // The first line's array holds comments 1 and 2 in their seeded order.
                Assert.Equal(new[] { "Hello", "Morning" }, CommentController.Instance.CurrentCommentArray.Select(c => c.body));
                Assert.True(game.Until(() =>
                {
                    // Every tenth frame, the test picks "Through the park" when a selection is up
                    // and otherwise advances by clicking Novel, until word 4 is reached.
                    if (Time.frameCount % 10 == 0) game.Click(game.Find("SelectionPanel(Clone)") == null ? "Novel" : "Through the park");
                    return Novel.WordId == 4;
                }));
                // At word 4 only comment 3 remains; word 1's comments are no longer in the array.
                Assert.Equal(new[] { "Park!" }, CommentController.Instance.CurrentCommentArray.Select(c => c.body));
            }
        }
    }
}
