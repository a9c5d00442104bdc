/*
 * Walks start-up from the Splash scene through its outcomes. These are a first run that shows the
 * daily bonus roulette and then Title, a run with the bonus already taken that registers push
 * notifications and loads billing items, a missing server that shows a network error whose OK
 * reloads Splash, and server data demanding a newer version, which opens the store and quits.
 */
using System;
using System.Linq;
using NovelData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class StartUpTests
    {
        [Fact]
        public void FirstRunShowsTheRouletteWhoseJewelsTheServerAcceptsThenTitle()
        {
            using (var game = new Game())
            {
                game.Load("Splash");
                Assert.True(game.Until(() => game.Find("DailyBonusPanel(Clone)/StartButton") != null));
                var lifeBefore = SaveManager.Instance.CurrentLife;
                // StartButton is clicked twice, ten frames apart, before the jewel dialog is
                // awaited.
                game.Click("StartButton");
                game.Frames(10);
                game.Click("StartButton");
                // A non-zero wait until the next bonus shows the bonus was recorded, not just
                // displayed.
                Assert.True(game.Until(() => Object.FindObjectsOfType<JewelGainDialog>().Any(d => d.GetComponentInChildren<Text>().text.Contains("jewels")) && SaveManager.Instance.TimeUntilNextDailyBonus != TimeSpan.Zero));
                var gained = SaveManager.Instance.CurrentLife - lifeBefore;
                // The gain must be one of the roulette's possible values.
                Assert.Contains(gained, new[] { 10, 20, 30, 50, 100 });
                Assert.False(game.Find("StartButton").GetComponent<Button>().interactable);

                game.Click("CloseButton");
                Assert.True(game.Until(() => Engine.LoadedSceneName == "Title"));
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void WithTheBonusTakenStartUpRegistersAndLoadsTitle()
        {
            using (var game = new Game())
            {
                SaveManager.Instance.GainDailyBonusInLife(10);
                game.Load("Splash");
                Assert.True(game.Until(() => Engine.LoadedSceneName == "Title"));
                Assert.True(game.Until(() => LanmeTiaPushNotification.Instance.State == LanmeTiaPushNotification.Status.RegisterCompleted));
                Assert.StartsWith("gcm:", LanmeTiaPushNotification.Instance.RegistrationID);
                Assert.True(game.Until(() => LanmeTiaBilling.Instance.AvailableItems != null));
                Assert.Contains(LanmeTiaBilling.Instance.AvailableItems, i => i.Id == "jewel_10");
            }
        }

        [Fact]
        public void NetworkErrorShowsTheDialogWhoseOkReloadsTheScene()
        {
            using (var game = new Game(server: false))
            {
                game.Load("Splash");
                Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == LULocalization.Get("dialog_networkerror_body"))));
                var startUp = Object.FindObjectsOfType<TaltalioStartUp>().FirstOrDefault();
                game.Click(LULocalization.Get("OK"));
                // The start-up object is destroyed by the reload, and a new one then exists in the
                // reloaded Splash.
                Assert.True(game.Until(() => !startUp));
                Assert.Equal("Splash", Engine.LoadedSceneName);
                Assert.NotNull(Object.FindObjectsOfType<TaltalioStartUp>().FirstOrDefault());
            }
        }

        [Fact]
        public void RequiredUpdateOpensTheStoreAndQuits()
        {
            // A min_version of 99 is what makes the update required here.
            using (var game = new Game(serverData: "{ \"min_version\": 99, \"store\": \"/store\" }"))
            {
                game.Load("Splash");
                Assert.True(game.Until(() => Object.FindObjectsOfType<Text>().Any(t => t.text == LULocalization.Get("dialog_update_body"))));
                game.Click(LULocalization.Get("OK"));
                Assert.True(Application.QuitRequested);
                // The store path from the server data is opened relative to the server URL.
                Assert.Equal(game.ServerUrl + "/store", Application.OpenedURLs.Last());
                game.Frames(5);
                // After quitting, start-up never gets as far as the daily bonus panel.
                Assert.Null(game.Find("DailyBonusPanel(Clone)"));
            }
        }
    }
}
