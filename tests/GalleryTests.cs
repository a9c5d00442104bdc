/*
 * Drives the Album scene's CG tab and the gallery viewer against the in-process game server. Flags
 * saves a global VarTable whose chosen keys are set true, the way the novel scene saves its
 * variables; the gallery reads these as unlocks. PointAtServer overwrites a private serialized
 * root field through reflection so that pictures come from the server. OpenGallery patches the
 * CGPanel prefab before loading Album, then clicks CGTab and waits for the expected number of
 * thumbnails with pictures. ShownView waits until the viewer holds a single view whose Index text
 * matches.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Bravonex.Lib.Xkomachi;
using NovelData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class GalleryTests
    {
        /// <summary>Saves the global variables as the novel scene does, with the given CG flags set.</summary>
        static void Flags(params string[] keys)
        {
            var table = new VarTable();
            foreach (var key in keys) table[key] = new BoolType(true);
            // The generator hands SaveManager the table's bytes for the auto-save written next.
            SaveManager.Instance.GlobalVarTableGenerator = () => table.ToBytes();
            SaveManager.Instance.AutoSave("<save/>");
        }

        /// <summary>Points a serialized remote root at the in-process server's gallery assets.</summary>
        static void PointAtServer(Game game, Component c, string field)
        {
            // BindingFlags.Instance | NonPublic finds a private instance field. For a wrong name
            // GetField returns null, and SetValue then throws NullReferenceException.
            c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, game.ServerUrl + "/sakuya_resource");
        }

        /// <summary>Album → CG with the remote root on the test's server, until `unlocked` thumbnails show their picture.</summary>
        static CGItem[] OpenGallery(Game game, int unlocked)
        {
            // The prefab asset is patched before Album loads, so the panel created from it carries
            // the server root.
            PointAtServer(game, Resources.Load<GameObject>("Album/CGPanel").GetComponent<CGsScrollView>(), "RemoteRoot");
            game.Load("Album");
            game.Frames(1);
            game.Click("CGTab");
            // Waits both for the number of thumbnails showing a picture and for three entries
            // under Content, so the whole list is built, not just the first pictures.
            Assert.True(game.Until(() => Object.FindObjectsOfType<CGItem>().Count(i => i.GetComponent<Image>().sprite != null) == unlocked && Engine.Find("Content").transform.Cast<Transform>().Count() == 3));
            game.Frames(2);
            return Object.FindObjectsOfType<CGItem>();
        }

        /// <summary>
        /// Null when the Detail child is hidden; otherwise its Count text, such as 1/2.
        /// </summary>
        static string Count(CGItem item) { return item.transform.Find("Detail").gameObject.activeSelf ? item.transform.Find("Detail/Count").GetComponent<Text>().text : null; }

        /// <summary>The view the viewer shows once the previous one has faded out.</summary>
        static CGViewBase ShownView(Game game, string variant)
        {
            // Exactly one CGViewBase means the previous view has faded out. The Index text holds
            // the variant number and the total, separated by CRLF and a slash.
            Assert.True(game.Until(() => Object.FindObjectsOfType<CGViewBase>().Length == 1 && Engine.Find("Index").GetComponent<Text>().text == variant));
            return Object.FindObjectsOfType<CGViewBase>()[0];
        }

        [Fact]
        public void UnlockedThumbnailsShowTheirPictureAndCountAndAreClickable()
        {
            using (var game = new Game())
            {
                // 02 is one of the first item's two variants, and 03 and 04 are both of the second
                // item's, hence 1/2 and 2/2. The third item stays locked and shows no count.
                Flags("ev_sakuya_02", "ev_sakuya_03", "ev_sakuya_04");
                var items = OpenGallery(game, 2);
                Assert.Equal(new[] { "1/2", "2/2", null }, items.Select(Count));
                Assert.Equal(new[] { true, true, false }, items.Select(i => i.GetComponent<Button>().interactable));
                // An unlocked thumbnail's sprite is 160x120.
                Assert.Equal(new Rect(0, 0, 160, 120), items[0].GetComponent<Image>().sprite.rect);
                Assert.Null(items[2].GetComponent<Image>().sprite);
                // Clicking the locked item must not open the viewer.
                UnityEngine.EventSystems.Pointer.Click(items[2].gameObject);
                game.Frames(2);
                Assert.Null(game.Find("CGViewPanel(Clone)"));
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void ViewerShowsTheUnlockedVariantsOneByOneAndClosesAfterTheLast()
        {
            using (var game = new Game())
            {
                // Both variants of the first item are unlocked. One click moves from the first
                // view to a new second view, and another closes the panel.
                Flags("ev_sakuya_01", "ev_sakuya_02");
                var items = OpenGallery(game, 1);
                UnityEngine.EventSystems.Pointer.Click(items[0].gameObject);
                var first = ShownView(game, "1\r\n/2");
                game.Click("CGViewPanel(Clone)");
                var second = ShownView(game, "2\r\n/2");
                Assert.NotSame(first, second);
                Assert.Equal(new Rect(0, 0, 400, 300), second.GetComponent<Image>().sprite.rect);

                game.Click("CGViewPanel(Clone)");
                game.Frames(1);
                Assert.Null(game.Find("CGViewPanel(Clone)"));
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void A43PictureGetsTheFixedViewAndOthersScrollAlongTheirLongSide()
        {
            using (var game = new Game())
            {
                Flags("ev_sakuya_03", "ev_sakuya_04", "ev_sakuya_05");
                var items = OpenGallery(game, 2);
                UnityEngine.EventSystems.Pointer.Click(items[1].gameObject);
                // The second item's first variant scrolls only horizontally. Its content width is
                // Screen.height * 8 / 3, twice the width of a 4:3 picture at screen height.
                var wide = (ScrollableCGView)ShownView(game, "1\r\n/2");
                var scroll = wide.GetComponent<ScrollRect>();
                Assert.True(scroll.horizontal && !scroll.vertical);
                Assert.Equal(Screen.height * 8 / 3f, scroll.content.sizeDelta.x, 2);
                game.Click("CGViewPanel(Clone)");
                // The second variant is 4:3 and gets the fixed view instead of a scrolling one.
                Assert.IsType<FixedCGView>(ShownView(game, "2\r\n/2"));
                game.Click("CGViewPanel(Clone)");

                UnityEngine.EventSystems.Pointer.Click(items[2].gameObject);
                // The third item has one tall variant. It scrolls only vertically, with content
                // Screen.width wide and twice that high.
                var tall = ShownView(game, "1\r\n/1").GetComponent<ScrollRect>();
                Assert.True(tall.vertical && !tall.horizontal);
                Assert.Equal(new Vector2(Screen.width, Screen.width * 2), tall.content.sizeDelta);
            }
        }

        [Fact]
        public void APictureTheServerLacksIsADownloadError()
        {
            using (var game = new Game())
            {
                BravonexAssetManager manager = null;
                BravonexAssetManager.New(game.ServerUrl + "/sakuya_resource", "index.gallery.xml", m => manager = m);
                Assert.True(game.Until(() => manager != null));
                bool loaded = false, failed = false;
                // cg/ev_lost.png is a picture the server does not serve. The test waits for either
                // callback and expects only the error one.
                manager.GetImage(XElement.Parse("<image key='ev_lost'><picture src='cg/ev_lost.png'/></image>")).Download(true, () => loaded = true, () => failed = true);
                Assert.True(game.Until(() => failed || loaded));
                Assert.False(loaded);
            }
        }

        [Fact]
        public void GalleryExampleLoadsAnImageByKeyIntoItsSprite()
        {
            using (var game = new Game())
            {
                game.Load("GalleryExample");
                // The controller's private remoteRoot is set right after the scene loads, before
                // any frame is stepped.
                PointAtServer(game, Object.FindObjectsOfType<GalleryExampleController>().FirstOrDefault(), "remoteRoot");
                var sprite = Object.FindObjectsOfType<SpriteRenderer>().FirstOrDefault();
                Assert.True(game.Until(() => sprite.sprite != null));
                // The key's picture arrives as a 400x300 sprite.
                Assert.Equal(new Rect(0, 0, 400, 300), sprite.sprite.rect);
            }
        }
    }
}
