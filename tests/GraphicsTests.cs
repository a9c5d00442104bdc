using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class GraphicsTests
    {
        /// <summary>The example scene up to its first line.</summary>
        static NovelManager Example(Game game)
        {
            game.Load("NovelExample");
            NovelManager novel = null;
            Assert.True(game.Until(() => (novel = Object.FindObjectOfType<NovelManager>()) != null && novel.Text != null));
            game.Frames(30);
            return novel;
        }


        const string Styles =
            "<define type='style'><text key='default'/><charset key='default' font='Fonts/Novel' size='20'/>"
            + "<window key='default' x='640' y='560'><message x='-400' y='0' width='800' height='150'/><speaker x='-400' y='-40'/></window></define>";

        /// <summary>A data folder of its own (the sample's pictures, an index with the given images and styles) playing the given script up to its first line.</summary>
        static NovelManager Play(Game game, string images, string script, string styles = Styles)
        {
            var data = Directory.CreateDirectory(Path.Combine(game.SaveDir, "data")).FullName;
            foreach (var f in Directory.GetFiles(Path.Combine(Application.dataPath, "images"))) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
            Application.dataPath = data;
            File.WriteAllText(Path.Combine(data, "index.xml"), "<index><meta name='initialScenario' content='s'/>"
                + "<define type='script'><scenario id='a'><script id='s' src='s.xml'/></scenario></define>" + styles
                + "<define type='image'>" + images + "</define></index>");
            File.WriteAllText(Path.Combine(data, "s.xml"), "<script>" + script + "</script>");
            NovelManager novel = null;
            NovelManager.New("file://" + data, "index.xml", new Bravonex.Lib.Xkomachi.VarTable(), n => novel = n);
            var ok = game.Until(() => novel != null && novel.Text != null, 300);
            if (!ok) Console.WriteLine(ScreenText.Describe());
            Assert.True(ok);
            return novel;
        }

        [Fact]
        public void LayerSpritesStandInOrderAtTheirPlacesAndTheMainLayerIsOnTheScreen()
        {
            using (var game = new Game(server: false))
            {
                var novel = Example(game);
                var main = novel.ObjectSet.MainLayer();
                Assert.Equal(new[] { "bg", "guide" }, main.AllImages().Select(i => i.Name));
                var guide = main.FindSprite("guide");
                Assert.Equal(3, guide.Index);
                Assert.Equal(new Vector2(0, -0.4f), guide.Variables.PositionOrigin);
                Assert.Same(main.Texture, novel.MainScreen.Material.mainTexture);
                var screen = ScreenText.Describe();
                Assert.Contains("bg <1280x720 at 0,0>", screen);
                Assert.Contains("guide <320x480 at -3,-0.4>", screen);

                // A saved game builds the same layers again, at the same sorting index.
                novel.Load(novel.SaveByte(), null);
                Assert.True(game.Until(() => novel.ObjectSet.MainLayer() != main && novel.Text != null));
                Assert.Equal(3, novel.ObjectSet.MainLayer().FindSprite("guide").Index);
                Assert.Empty(Engine.Exceptions);
            }
        }

        /// <summary>The size of the sprite an image of the main layer draws.</summary>
        static string Drawn(NovelManager novel, string name)
        {
            var r = ((Component)novel.ObjectSet.MainLayer().FindSprite(name)).GetComponent<SpriteRenderer>().sprite.rect;
            return r.width + "x" + r.height;
        }

        [Fact]
        public void EveryKindOfDefinedImageShowsItsPictureAtItsSize()
        {
            using (var game = new Game(server: false))
            {
                var novel = Play(game,
                    "<image key='plain'><picture src='room.png' crop='(0,0),(100,50)'/></image>"
                    + "<object name='guide'><single key='face'><webp src='guide.webp'/></single></object>"
                    + "<anime key='walk'><picture src='rule.png' duration='100'/><webp src='guide.webp' duration='200'/></anime>"
                    + "<patcheryt key='frame' sizex='960' sizey='200' offset='16'><picture src='window.png'/></patcheryt>"
                    + "<screen key='wide'><picture src='room.png'/><picture src='garden.png' x='100'/></screen>"
                    + "<image key='mixed'><merge><picture src='rule.png'/><webp src='guide.webp' x='100' y='20'/><grayscale/><blur/><softlight color='#ff8080'/><hardlight color='#8080ff'/></merge></image>",
                    "<layer name='__main__'>" + string.Concat("abcdef".Select((c, i) => "<sprite name='" + c + "' x='640' y='360' index='" + i + "'/>")) + "</layer>"
                    + "<act target='a' layer='__main__'><show image='plain'/></act><act target='b' layer='__main__'><show image='face' object='guide'/></act>"
                    + "<act target='c' layer='__main__'><show image='walk'/></act><act target='d' layer='__main__'><show image='frame'/></act>"
                    + "<act target='e' layer='__main__'><show image='wide'/></act><act target='f' layer='__main__'><show image='mixed'/></act>"
                    + "<window/><word id='1'>Pictures.</word>");
                Assert.Equal("100x50", Drawn(novel, "a"));
                Assert.Equal("320x480", Drawn(novel, "b"));
                Assert.Equal("420x500", Drawn(novel, "f"));
                var frame = (BravonexBackImage)novel.ObjectSet.MainLayer().FindSprite("d");
                Assert.Equal(new Vector2(960, 200), frame.OriginalSize);
                Assert.Equal(16, frame.BorderOffset);

                var frames = Enumerable.Range(0, 12).Select(i => { game.Frames(1); return Drawn(novel, "c"); }).Distinct().OrderBy(x => x);
                Assert.Equal(new[] { "320x480", "64x36" }, frames);

                var wide = novel.ObjectSet.FindLayer("wide");
                Assert.Equal(2, wide.AllImages().Count());
                Assert.Same(wide.Texture, ((Component)novel.ObjectSet.MainLayer().FindSprite("e")).GetComponent<Renderer>().material.mainTexture);
                Assert.Empty(Engine.Exceptions);
            }
        }
    }
}
