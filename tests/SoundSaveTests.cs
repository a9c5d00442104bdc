/*
 * Drives the novel example scene without a server. It covers how BGM, sound effect and voice
 * volumes combine, window and play, pause, auto and skip controls, saving into a fresh manager,
 * the save tag's auto-save event, and the cross-scene BGM and UI sound components. `Garden`
 * advances the example from its first line through the select to the garden line (word 3) and is
 * shared by the save tests. `Example`, `Next`, `Int` and `Shows` come from the static import of
 * `Game`. Timings assume 30 stepped frames per second, as the auto-play test's arithmetic shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Lib.Xkomachi;
using Bravonex.Scenario;
using NovelData;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Tests.Game;

namespace Tests
{
    public class SoundSaveTests
    {
        /// <summary>
        /// The doubled backslash keeps a literal backslash and n in the string, matching the
        /// backlog text rather than a line break.
        /// </summary>
        const string Welcome = "Welcome, Kokoro Pyon Pyon.\\nThis is the novel example.";
        const string Where = "Where shall we go first? (tap or press a number)";

        /// <summary>From the first line to the garden's line, through the select.</summary>
        static NovelManager Garden(Game game)
        {
            var novel = Example(game);
            Option garden = null;
            // The select's first option is captured when it opens; the two Next calls bring the
            // script to it.
            novel.OnSelectStart = o => garden = o.First();
            Next(game, novel);
            Next(game, novel);
            // Calling the option takes the garden branch, whose line is word 3.
            garden.Call();
            Assert.True(game.Until(() => novel.WordId == 3));
            // The extra frames run before the caller saves or advances further.
            game.Frames(100);
            return novel;
        }

        static AudioSource Source(NovelManager novel, string name)
        {
            var sound = novel.SoundPlayer.FindSound(name);
            // Null means no sound of that name exists, which the chime check relies on once the
            // sound has finished.
            return sound == null ? null : sound.GetComponent<AudioSource>();
        }

        [Fact]
        public void BgmLoopsAndSoundsPlayOnceAtTheVolumesSet()
        {
            // A comma-decimal locale reads the script's "0.8" as 0.8 too.
            using (var game = new Game(server: false))
            using (Game.CommaDecimals())
            {
                var novel = Example(game);
                var bgm = Source(novel, "__bgm__");
                Assert.True(game.Until(() => bgm.isPlaying));
                // The third argument is the precision in decimal places; the theme clip is 4
                // seconds long.
                Assert.Equal(4f, bgm.clip.length, 3);
                Assert.Equal(0.8f, bgm.volume, 3);
                Assert.Equal("sound/theme.wav", novel.State.Sounds.Single().Src);
                novel.BGMVolume = 0.5f;
                novel.SEVolume = 0.25f;
                novel.VoiceVolume = 0.5f;
                // The script's 0.8 times BGMVolume 0.5 gives 0.4, so the setting scales the source
                // rather than replacing it.
                Assert.Equal(0.4f, bgm.volume, 3);
                // The voice source takes VoiceVolume directly: 0.5.
                Assert.Equal(0.5f, novel.VoicePlayer.GetComponent<AudioSource>().volume, 3);

                novel.Next();
                game.Frames(3);
                var chime = Source(novel, "chime");
                Assert.True(game.Until(() => chime.isPlaying));
                // The chime plays at the SE volume just set, 0.25.
                Assert.Equal(0.25f, chime.volume, 3);
                // The one-shot chime is not added to State.Sounds; the BGM stays its only entry.
                Assert.Single(novel.State.Sounds);
                game.Frames(20);
                // Twenty frames later the chime is no longer found, so its sound object is gone
                // after one play.
                Assert.Null(Source(novel, "chime"));
                // Another 150 frames, about 5 seconds at 30 frames a second, passes the 4-second
                // clip, so a playing source under the BGM shows it looped.
                game.Frames(150);
                Assert.Contains(novel.SoundPlayer.FindSound("__bgm__").GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
            }
        }

        [Fact]
        public void SkipRunsToTheSelectAndPauseWindowAndStopsHoldPlay()
        {
            using (var game = new Game(server: false))
            {
                var novel = Example(game);
                novel.HideWindow();
                Assert.False(novel.WindowVisible);
                novel.ShowWindow();
                Assert.True(novel.WindowVisible);

                novel.Pause();
                // While paused, Next does not advance: after 30 frames the line is still word 1.
                novel.Next();
                game.Frames(30);
                Assert.Equal(1, novel.WordId);
                novel.Play();
                game.Frames(2);
                novel.AutoPlay();
                Assert.True(novel.IsAutoPlaying);
                // Auto is stopped at once, so even 100 frames later no line has advanced.
                novel.StopAuto();
                game.Frames(100);
                Assert.Equal(1, novel.WordId);

                var selects = 0;
                novel.OnSelectStart = o => selects++;
                novel.Skip();
                Assert.True(novel.IsSkipping);
                // Skip has to reach the select within 30 frames and stops there, at word 2.
                Assert.True(game.Until(() => selects == 1, 30));
                Assert.Equal(2, novel.WordId);
                novel.StopSkip();
                Assert.False(novel.IsSkipping);
            }
        }

        [Fact]
        public void AutoGoesOnAfterTheVoiceAndTheAutoDurationInSteppedFrames()
        {
            using (var game = new Game(server: false))
            {
                game.Load("NovelExample");
                NovelManager novel = null;
                Assert.True(game.Until(() => (novel = Object.FindObjectsOfType<NovelManager>().FirstOrDefault()) != null && novel.Text != null));
                var voice = novel.VoicePlayer.GetComponent<AudioSource>();
                Assert.True(game.Until(() => voice.isPlaying));
                Assert.Equal(1.5f, voice.clip.length, 3);
                // Auto waits 1 second after the voice.
                novel.AutoDuration = 1;
                novel.AutoPlay();
                int frames = 0;
                Assert.True(game.Until(() => { frames++; return novel.WordId == 2; }, 200));
                // Frames divided by 30 give seconds: the 1.5 s voice plus the 1 s auto delay is
                // 2.5 s, 75 frames; the upper bound of 2.7 s allows up to 81 frames.
                Assert.InRange(frames / 30f, 2.5f, 2.7f);
            }
        }

        [Fact]
        public void SaveLoadsIntoAFreshManagerAtTheSameLineWithItsSoundsLayersAndVariables()
        {
            using (var game = new Game(server: false))
            {
                var novel = Garden(game);
                var data = novel.Save();
                // SaveByte is the Save string encoded as UTF-16, since Encoding.Unicode decodes it
                // back to the same text.
                Assert.Equal(data, System.Text.Encoding.Unicode.GetString(novel.SaveByte()));
                // The globals are taken before the manager is destroyed, because Load needs them.
                var globals = novel.GlobalState;
                Object.Destroy(novel.gameObject);
                // One frame lets the destroy take effect before the new manager is loaded.
                game.Frames(1);

                NovelManager loaded = null;
                var started = false;
                // The first callback gets the new manager before it starts; replacing "foo" there
                // gives the welcome line the name it expects in the backlog below. The second
                // callback marks the start.
                NovelManager.Load("http://localhost", "index.xml", globals, data, n => { loaded = n; n.Replace("foo", "Kokoro Pyon Pyon"); }, () => started = true);
                Assert.True(game.Until(() => started && loaded.Text == "The garden is quiet."));
                Assert.Equal("Guide", loaded.Speaker);
                Assert.Equal("Garden", loaded.Label);
                Assert.Equal(3, loaded.WordId);
                // The local variable set along the garden route comes back with the save: 3
                // flowers.
                Assert.Equal(3, Int(loaded.State.LocalValues["flowers"]));
                Assert.True(Source(loaded, "__bgm__").isPlaying);
                Assert.NotNull(loaded.ObjectSet.MainLayer());
                Assert.IsType<BravonexTextContainer>(loaded.WindowSet.MainLayer().FindSprite(Utility.MainWindowName));
                // The backlog is rebuilt from the save: the two opening lines, then the garden
                // line.
                Assert.Equal(new[] { Welcome, Where, "The garden is quiet." }, loaded.CallBacklog().CurrentLog.Items.Select(i => i.Text));
            }
        }

        [Fact]
        public void ExampleF1SavesAndAfterQuitAndRestartF2LoadsTheLineAndTheGlobalsAreKept()
        {
            using (var game = new Game(server: false))
            {
                Garden(game);
                // F1 saves in the example, and quitting has to leave global.xml in the save
                // folder.
                Input.PressKey(KeyCode.F1);
                game.Frames(2);
                Engine.Quit();
                Assert.True(File.Exists(Path.Combine(game.SaveDir, "global.xml")));

                // A fresh example in the same Game reads the kept globals, so the garden flag is
                // 1.
                var novel = Example(game);
                Assert.Equal(1, Int(novel.GlobalState["garden"]));
                // F2 loads the saved line back into this manager.
                Input.PressKey(KeyCode.F2);
                Assert.True(game.Until(() => novel.WordId == 3 && novel.Text == "The garden is quiet."));
                game.Frames(10);
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void SaveTagRaisesOnAutoSaveAtTheEndOfTheGarden()
        {
            using (var game = new Game(server: false))
            {
                var novel = Garden(game);
                string saved = null;
                // The handler receives the save tag's target and caption; advancing past the
                // garden line reaches the tag.
                novel.OnAutoSave = (target, caption) => saved = target + ":" + caption;
                novel.Next();
                Assert.True(game.Until(() => saved != null));
                Assert.Equal("garden:The garden", saved);
                // The state's only sound entry carries volume 0.4 at this point.
                Assert.Equal(0.4f, novel.State.Sounds.Single().Volume, 3);
            }
        }

        [Fact]
        public void CrossSceneBgmFadesInLoopsSurvivesTheSceneAndFadesOutAndUiSoundsPlayAtTheSeVolume()
        {
            using (var game = new Game(server: false))
            {
                var clip = Resources.Load<AudioClip>("Sound/drumroll");
                var go = new GameObject("Bgm");
                var source = go.AddComponent<AudioSource>();
                var bgm = go.AddComponent<NovelMultiSceneSound>();
                // The master volume is the fade-in target: the source starts at 0 and reaches 0.6
                // after the 0.1 s fade.
                MultiSceneSound.MasterVolume = 0.6f;
                // The builder starts playback 0.5 s into the clip and loops it.
                new MultiSceneSoundBuilder(clip).Time(0.5f).FadeIn(0.1f).Loop(true).Play();
                Assert.Same(bgm, MultiSceneSound.Instance);
                Assert.True(source.isPlaying && source.loop);
                Assert.Equal(0.5f, source.time, 3);
                Assert.Equal(0f, source.volume);
                Assert.True(game.Until(() => source.volume == 0.6f));
                // A change to the BGM volume setting applies to the playing source straight away.
                ConfigCenter.Instance.SetFloatField(ConfigCenter.BGMVolume, 0.7f);
                Assert.Equal(0.7f, source.volume);

                game.Load("NovelExample");
                // Unity's bool conversion on the component is false once it is destroyed, so true
                // here means it outlived the scene load.
                Assert.True(bgm);
                bgm.FadeOutAndDestroy(0.1f);
                // The component destroys itself after its 0.1 s fade-out.
                Assert.True(game.Until(() => !bgm));

                var ui = new GameObject("Se");
                var se = ui.AddComponent<AudioSource>();
                ui.AddComponent<NovelSoundEffect>();
                ConfigCenter.Instance.SetFloatField(ConfigCenter.SEVolume, 0.3f);
                // Play is one-shot at the SE volume setting, 0.3; PlayLoop switches the same
                // source to looping.
                NovelSoundEffect.Instance.Play(clip);
                Assert.True(se.isPlaying && !se.loop);
                Assert.Equal(0.3f, se.volume);
                NovelSoundEffect.Instance.PlayLoop(clip);
                Assert.True(se.loop);
                NovelSoundEffect.Instance.Stop();
                Assert.False(se.isPlaying);
            }
        }
    }
}
