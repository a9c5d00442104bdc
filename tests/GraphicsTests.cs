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
    }
}
