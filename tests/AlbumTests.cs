/*
 * Drives the title opening and the album scene through the Game harness. The tests load a scene,
 * then advance it by a fixed number of frames or with Until until a condition holds. They click
 * objects by name and check the hierarchy, component state, opened URLs and recorded engine
 * exceptions. Opening stores a user name and loads Title, and the opening tests read progress from
 * the children of its Sprites object, in their sibling order.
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
    public class AlbumTests
    {
        /// <summary>The opening view of the title scene (a user whose name is saved).</summary>
        static GameObject Opening(Game game)
        {
            // The name is written before game.Load, so it is already in the config when the title
            // scene starts.
            ConfigCenter.Instance.SetStringField(ConfigCenter.UserName, "Player");
            game.Load("Title");
            return game.Find("Opening");
        }

        /// <summary>
        /// Assumes the transform carries an Image; without one, GetComponent gives nothing and
        /// reading color fails.
        /// </summary>
        static float Alpha(Transform t) { return t.GetComponent<Image>().color.a; }

        [Fact]
        public void OpeningPlaysEveryClusterInTurn()
        {
            using (var game = new Game(server: false))
            {
                var opening = Opening(game);
                var sprites = opening.transform.Find("Sprites");
                // The tweens run on the clock, the cluster waits on frames: both have to end.
                Assert.True(game.Until(() => !opening.GetComponent<Button>().interactable && opening.transform.Find("Widget").GetComponent<CanvasGroup>().alpha == 1
                    && sprites.Cast<Transform>().Count() == 4 && Alpha(sprites.Cast<Transform>().ElementAt(1)) == 1 && Alpha(sprites.Cast<Transform>().ElementAt(2)) == 1
                    && sprites.Cast<Transform>().ElementAt(2).GetComponent<RectTransform>().anchoredPosition == new Vector2(0, -80)));
                // Children are enumerated in sibling order, which is the order in which they were
                // parented unless a sibling index was changed.
                Assert.Equal(new[] { "TouchBlockScreen(Clone)", "FitImage(Clone)", "Image(Clone)", "Copyright(Clone)" }, sprites.Cast<Transform>().Select(t => t.name));
                // Empty means no exception was recorded by the engine while the scene ran.
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void OpeningTimesReadAlikeWhereTheDecimalSeparatorIsAComma()
        {
            // The usings are disposed in reverse, so the comma culture is undone before the game
            // is disposed.
            using (var game = new Game(server: false))
            using (Game.CommaDecimals())
            {
                var sprites = Opening(game).transform.Find("Sprites");
                // The first skippable cluster waits 1.5 s, then the next one fades the image in.
                game.Frames(90);
                Assert.NotNull(sprites.Cast<Transform>().ElementAt(2).GetComponent<TweenAlpha>());
            }
        }

        [Fact]
        public void SkipEndsOnlyASkippableCluster()
        {
            using (var game = new Game(server: false))
            {
                var sprites = Opening(game).transform.Find("Sprites");
                // One frame lets the opening start before the first click.
                game.Frames(1);
                game.Click("Opening");
                Assert.True(game.Until(() => sprites.Cast<Transform>().Count() > 1 && sprites.Cast<Transform>().ElementAt(1).GetComponent<TweenAlpha>() != null));
                // There are three children at the moment the second one starts fading, so the
                // earlier click did not add later sprites ahead of time.
                Assert.Equal(3, sprites.Cast<Transform>().Count());

                game.Click("Opening");
                // Checked with no frame stepped: a click during the fade brings the alpha to 1 at
                // once.
                Assert.Equal(1, Alpha(sprites.Cast<Transform>().ElementAt(1)));
                game.Frames(2);
                // Two frames after the skip, the next cluster has already started the third
                // sprite's fade.
                Assert.NotNull(sprites.Cast<Transform>().ElementAt(2).GetComponent<TweenAlpha>());
            }
        }

        [Fact]
        public void EachTabOpensItsPanelInPlaceOfThePreviousAndCloseGoesToTitle()
        {
            using (var game = new Game(server: false))
            {
                game.Load("Album");
                // The first panel is spawned after load, hence Until rather than a fixed frame
                // count.
                Assert.True(game.Until(() => game.Find("CharacterInfoPanel(Clone)") != null));
                Assert.False(game.Find("CharacterTab").GetComponent<Button>().interactable);

                game.Click("CreditTab");
                // One frame lets the old panel go and the new one appear before the asserts.
                game.Frames(1);
                Assert.Null(game.Find("CharacterInfoPanel(Clone)"));
                Assert.NotNull(game.Find("CreditPanel(Clone)"));
                Assert.True(game.Find("CharacterTab").GetComponent<Button>().interactable);
                Assert.False(game.Find("CreditTab").GetComponent<Button>().interactable);
                Assert.Equal(-28f, game.Find("CreditTab").GetComponent<RectTransform>().anchoredPosition.y);

                game.Click("CloseButton");
                // Closing loads Title over several frames, so the test waits for the loaded scene
                // name.
                Assert.True(game.Until(() => Engine.LoadedSceneName == "Title"));
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void CharactersAndStaffAreListedFromTheirXmlInTheCurrentLanguage()
        {
            using (var game = new Game(server: false))
            {
                // The language is set before Load so the character and staff XML are read in
                // Japanese.
                LULocalization.SetLanguage("ja");
                game.Load("Album");
                game.Frames(10);
                var infos = Object.FindObjectsOfType<TaltalioCharacterInfo>();
                Assert.Equal(new[] { "カイン", "ユイエ", "トモユキ" }, infos.Select(i => i.transform.Find("Name").GetComponent<Text>().text));
                Assert.Equal(new[] { "cain", "yuie", "tomoyuki" }, infos.Select(i => i.transform.Find("Picture").GetComponent<Image>().sprite.name));
                // Worked number: three entries of 110 plus 10 spacing each give a content height
                // of 360.
                Assert.Equal(3 * (110f + 10f), game.Find("CharacterInfoPanel(Clone)/Content").GetComponent<RectTransform>().sizeDelta.y);

                game.Click("CreditTab");
                game.Frames(2);
                var staff = Object.FindObjectsOfType<StaffItem>();
                Assert.Equal(new[] { "シナリオ", "イラスト", "プログラム" }, staff.Select(s => s.transform.Find("Role").GetComponent<Text>().text));
                // Items step down by 110: 0, -110, -220.
                Assert.Equal(new[] { 0f, -110f, -220f }, staff.Select(s => s.GetComponent<RectTransform>().anchoredPosition.y));
                Assert.Null(staff[0].transform.Find("Links/Facebook"));
                // The third staff entry has no Links object at all, while the first lacks only its
                // Facebook link.
                Assert.Null(staff[2].transform.Find("Links"));
                game.Click("Twitter");
                // Click finds the first object named Twitter, which belongs to the scenario entry,
                // as the recorded URL shows.
                Assert.Equal("https://example.com/twitter/scenario", Application.OpenedURLs.Last());
            }
        }
    }
}
