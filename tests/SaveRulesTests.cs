/*
 * Checks that save data survives a restart. Each test starts a Game with no server and changes
 * state through SaveManager, PresentManager or ConfigCenter. It then calls Restart and reads the
 * same singletons again, so any value that comes back must have been loaded from the save files
 * rather than kept in memory.
 */
using System;
using System.Collections.Generic;
using LanmeTia.Json;
using NovelData;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveRulesTests
    {
        /// <summary>What a restart does to the game's memory: statics as at launch, files kept.</summary>
        static void Restart()
        {
            Engine.Reset();
            Game.ResetStatics();
        }

        [Fact]
        public void DailyBonusIsDueOnFirstRunThenCountsDownAndIsKeptAcrossRestarts()
        {
            using (new Game(server: false))
            {
                // On a fresh save the bonus is due at once, so the wait reads as zero.
                Assert.Equal(TimeSpan.Zero, SaveManager.Instance.TimeUntilNextDailyBonus);
                Assert.Equal(SaveStructure.GeneralSaveData.InitialLife, SaveManager.Instance.CurrentLife);
                // Claiming the bonus adds 30 lives and starts a wait that must lie within one day.
                SaveManager.Instance.GainDailyBonusInLife(30);
                var left = SaveManager.Instance.TimeUntilNextDailyBonus;
                Assert.True(left > TimeSpan.Zero && left <= TimeSpan.FromDays(1));
                Restart();
                // Lives of InitialLife + 30 after the restart show that the gain reached the save
                // file.
                Assert.Equal(SaveStructure.GeneralSaveData.InitialLife + 30, SaveManager.Instance.CurrentLife);
                Assert.NotEqual(TimeSpan.Zero, SaveManager.Instance.TimeUntilNextDailyBonus);
            }
        }

        [Fact]
        public void PresentsAreHandedOutOnceInIdOrderAndTheSinceIdIsKept()
        {
            using (new Game(server: false))
            {
                var got = new List<int>();
                PresentManager.Instance.onPresentGot = p => got.Add(p.id);
                // The first batch arrives as 2 then 1 but is handed out as 1, 2. The second batch
                // repeats id 2, which is not handed out again, so only 3 is added and the list
                // ends as 1, 2, 3.
                PresentManager.Instance.SetPresents(new[] { new Present { id = 2, point = 5 }, new Present { id = 1, point = 3 } });
                PresentManager.Instance.SetPresents(new[] { new Present { id = 2, point = 5 }, new Present { id = 3, point = 7 } });
                Assert.Equal(new[] { 1, 2, 3 }, got);
                Restart();
                // SinceID comes back from disk as 3, the last id handed out.
                Assert.Equal(3, PresentManager.Instance.SinceID);
            }
        }

        [Fact]
        public void ConfigStartsFromTheDefaultsAndKeepsWhatWasSaved()
        {
            using (new Game(server: false))
            {
                var config = ConfigCenter.Instance;
                Assert.Equal(0.5f, config.GetFloatField(ConfigCenter.BGMVolume));
                Assert.Equal("en", config.GetStringField(ConfigCenter.Language));
                config.SetFloatField(ConfigCenter.BGMVolume, 0.8f);
                config.SaveSettings();
                // This change comes after SaveSettings, so it is lost on restart and SE reads back
                // at its default of 0.5.
                config.SetFloatField(ConfigCenter.SEVolume, 0.1f);
                Restart();
                Assert.Equal(0.8f, ConfigCenter.Instance.GetFloatField(ConfigCenter.BGMVolume));
                Assert.Equal(0.5f, ConfigCenter.Instance.GetFloatField(ConfigCenter.SEVolume));
                // An unknown key throws instead of giving a default.
                Assert.ThrowsAny<Exception>(() => ConfigCenter.Instance.GetFloatField("NoSuchKey"));
            }
        }
    }
}
