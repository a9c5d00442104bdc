/*
 * Exercises the news and support panels end to end against the Game harness, which answers server
 * calls with the JSON passed as serverData. Each test registers first and builds the canvas, then
 * opens a panel through the same dialog shower the title screen uses. It drives the panel with
 * typed text and clicks and waits frame by frame until the UI reaches the expected state. The news
 * tests check that items appear only once a StartAPI object runs. The support tests cover a
 * successful send, the two local validation warnings and a refusal from the server.
 */
using System;
using System.Linq;
using LanmeTia.Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Tests.Game;

namespace Tests
{
    public class NewsSupportTests
    {
        /// <summary>Registers on the game server as start-up does, and makes a canvas with the UI root.</summary>
        static void Registered(Game game)
        {
            Register(game);
            // The canvas is built after Register, in start-up order, and is 720 by 1280 with the
            // UI root component on it.
            Views.Create("<GameObject name='Canvas'><RectTransform sizeDelta='720,1280' /><Canvas /><ralviRenRoot /></GameObject>");
        }

        /// <summary>Opens a panel as the title screen's buttons do.</summary>
        static GameObject Show(string view)
        {
            new GameObject("Shower").AddComponent<TaltalioDialogShower>().ShowDialog(Resources.Load<GameObject>(view));
            // Takes the last ModalPanelBase found as the panel that was just shown, so it relies
            // on FindObjectsOfType listing the new panel last.
            return Object.FindObjectsOfType<ModalPanelBase>().Last().gameObject;
        }

        [Fact]
        public void NewsPanelListsTheNewsOfTheStartCall()
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var news = "{ \"news\": [ { \"name\": \"Fresh\", \"message\": \"Just out.\", \"icon_link\": \"/novel/news/welcome.png\", \"published\": " + now + " },"
                + " { \"name\": \"Old\", \"message\": \"Long ago.\", \"icon_link\": \"/novel/news/update.png\", \"published\": 1700000000 } ] }";
            using (var game = new Game(serverData: news))
            {
                Registered(game);
                var content = Show("News/NewsPanel").transform.Find("ScrollView/Content");
                // Five frames without a start call must leave the list empty, which shows that the
                // panel does not fetch the news by itself.
                game.Frames(5);
                Assert.Equal(0, content.Cast<Transform>().Count());
                Views.Create("<GameObject name='Start'><StartAPI /></GameObject>");
                // Waits for the two items and also for every icon sprite to be set, because the
                // texture-width check below needs every sprite to be present.
                Assert.True(game.Until(() => content.Cast<Transform>().Count() == 2 && content.Cast<Transform>().All(i => i.Find("Image").GetComponent<Image>().sprite != null)));

                var items = content.Cast<Transform>().ToList();
                Func<string, string> text = n => items[0].Find(n).GetComponent<Text>().text;
                Assert.Equal(new[] { "Fresh", "Just out." }, new[] { text("Title"), text("Body") });
                Assert.Equal("Old", items[1].Find("Title").GetComponent<Text>().text);
                // The icons of the two links differ in width, 64 then 48, which confirms that each
                // item got its own image in list order.
                Assert.Equal(new[] { 64, 48 }, items.Select(i => i.Find("Image").GetComponent<Image>().sprite.texture.width));
                // The date is the published Unix seconds added to the epoch in UTC and formatted
                // with the current culture's short "g" pattern.
                Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(now).ToString("g"), text("Date"));
                Assert.Equal(new[] { true, false }, items.Select(i => i.Find("New").gameObject.activeSelf));
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void UpdateAnswerShowsTheDialogWhoseOkLoadsSplash()
        {
            // A start answer with min_version 99 has to bring up the dialog whose OK button leads
            // back to the Splash scene.
            using (var game = new Game(serverData: "{ \"min_version\": 99 }"))
            {
                Registered(game);
                Views.Create("<GameObject name='Start'><StartAPI /></GameObject>");
                Assert.True(game.Until(() => Shows("OK")));
                game.Click("OK");
                Assert.True(game.Until(() => Engine.LoadedSceneName == "Splash"));
            }
        }

        [Fact]
        public void SupportSendsTheMessageAndClosesAfterTheSentDialog()
        {
            using (var game = new Game())
            {
                Registered(game);
                var panel = Show("Support/SupportPanel");
                ScreenText.Type("Email", "reader@mail.example");
                ScreenText.Type("Inquiry", "Chapter 2 does not start.");
                game.Click("SendButton");
                Assert.True(game.Until(() => Shows(LULocalization.Get("support_send_complete"))));
                // The bool conversion of UnityEngine.Object is true while the panel exists, so the
                // panel stays open behind the sent dialog and is destroyed only after OK.
                Assert.True(panel);
                game.Click(LULocalization.Get("OK"));
                Assert.True(game.Until(() => !panel));
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void BadEmailThenEmptyInquiryShowTheirWarnings()
        {
            using (var game = new Game())
            {
                Registered(game);
                var panel = Show("Support/SupportPanel");
                ScreenText.Type("Email", "reader@");
                ScreenText.Type("Inquiry", "Hello");
                game.Click("SendButton");
                // This check runs without Until, so the email warning has to appear on the same
                // click and the check happens before any send.
                Assert.True(Shows(LULocalization.Get("support_warning_email")));
                game.Click(LULocalization.Get("OK"));
                // The same warning is reused for the second attempt, so the test waits for it to
                // close first.
                Assert.True(game.Until(() => !Shows(LULocalization.Get("support_warning_email"))));

                ScreenText.Type("Email", "reader@mail.example");
                ScreenText.Type("Inquiry", "");
                game.Click("SendButton");
                Assert.True(Shows(LULocalization.Get("support_waning_body")));
                // Thirty frames with no sent dialog show that the empty inquiry stopped the send.
                game.Frames(30);
                Assert.False(Shows(LULocalization.Get("support_send_complete")));
                Assert.True(panel);
            }
        }

        [Fact]
        public void ServerRefusalShowsTheNetworkErrorAndKeepsThePanel()
        {
            using (var game = new Game())
            {
                Registered(game);
                var panel = Show("Support/SupportPanel");
                ScreenText.Type("Email", "reader@mail.example");
                ScreenText.Type("Inquiry", "   ");
                game.Click("SendButton");
                Assert.True(game.Until(() => Shows(LULocalization.Get("dialog_networkerror_body"))));
                game.Click(LULocalization.Get("OK"));
                game.Frames(30);
                Assert.True(panel);
                // The panel keeps what was typed after the error, so the user can send again.
                Assert.Equal("   ", game.Find("Inquiry").GetComponent<InputField>().text);
            }
        }
    }
}
