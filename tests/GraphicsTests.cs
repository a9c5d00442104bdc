/*
 * Checks the rendering side of the novel engine: layers and sprites, each kind of defined image,
 * acts, effects and transitions, the message window and its charsets, inline images and screen
 * captures. It also tests the pieces behind them on their own: ActionVariables, action records,
 * easing and counters, style parsing and the WebP decoder. Play builds a fresh data folder with
 * copies of the sample images, an index holding the given image and style defines, and one script
 * s. It starts a NovelManager on that folder and steps frames until a condition holds (by default,
 * the first text), printing the screen description if it never does. Sprites are read back through
 * ObjectSet.MainLayer and FindSprite or through ScreenText.Describe.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Lib;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Tests.Game;

namespace Tests
{
    public class GraphicsTests
    {

        /// <summary>
        /// Unlike the engine tests' styles, the message box here has a position and a size, which
        /// the window test below measures against.
        /// </summary>
        const string Styles =
            "<define type='style'><text key='default'/><charset key='default' font='Fonts/Novel' size='20'/>"
            + "<window key='default' x='640' y='560'><message x='-400' y='0' width='800' height='150'/><speaker x='-400' y='-40'/></window></define>";

        /// <summary>A data folder of its own (the sample's pictures, an index with the given images and styles) playing the given script up to its first line (or another point).</summary>
        static NovelManager Play(Game game, string images, string script, string styles = Styles, Func<NovelManager, bool> until = null)
        {
            var data = Directory.CreateDirectory(Path.Combine(game.SaveDir, "data")).FullName;
            // The images are copied from the original dataPath before the next line reassigns it;
            // swapping the two lines would copy from the new, empty folder.
            foreach (var f in Directory.GetFiles(Path.Combine(Application.dataPath, "images"))) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
            Application.dataPath = data;
            File.WriteAllText(Path.Combine(data, "index.xml"), "<index><meta name='initialScenario' content='s'/>"
                + "<define type='script'><scenario id='a'><script id='s' src='s.xml'/></scenario></define>" + styles
                + "<define type='image'>" + images + "</define></index>");
            File.WriteAllText(Path.Combine(data, "s.xml"), "<script>" + script + "</script>");
            NovelManager novel = null;
            NovelManager.New("file://" + data, "index.xml", new Bravonex.Lib.Xkomachi.VarTable(), n => novel = n);
            // until defaults to waiting for the first text; a test can pass another point instead,
            // such as a sprite mid-fade.
            var ok = game.Until(() => novel != null && (until ?? (n => n.Text != null))(novel));
            if (!ok) Console.WriteLine(ScreenText.Describe());
            Assert.True(ok);
            return novel;
        }

        [Fact]
        public void LayerSpritesStandInOrderAtTheirPlacesAndTheMainLayerIsOnTheScreen()
        {
            using (var game = new Game(server: false))
            {
                var novel = Example(game, 30);
                var main = novel.ObjectSet.MainLayer();
                // The main layer lists bg, then guide. Describe reports each sprite's pixel size
                // and position, which the two Contains checks read.
                Assert.Equal(new[] { "bg", "guide" }, main.AllImages().Select(i => i.Name));
                var guide = main.FindSprite("guide");
                // guide sits at sorting index 3, with a position origin of (0,-0.4).
                Assert.Equal(3, guide.Index);
                Assert.Equal(new Vector2(0, -0.4f), guide.Variables.PositionOrigin);
                // The main layer's texture is what the main screen's material draws.
                Assert.Same(main.Texture, novel.MainScreen.Material.mainTexture);
                var screen = ScreenText.Describe();
                Assert.Contains("bg <1280x720 at 0,0>", screen);
                Assert.Contains("guide <320x480 at -3,-0.4>", screen);

                // A saved game builds the same layers again, at the same sorting index.
                novel.Load(novel.SaveByte(), null);
                // Waits for a different main layer object, so the load has built the layers again
                // instead of keeping the old ones.
                Assert.True(game.Until(() => novel.ObjectSet.MainLayer() != main && novel.Text != null));
                Assert.Equal(3, novel.ObjectSet.MainLayer().FindSprite("guide").Index);
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void ExampleWindowFrameOpensAtTheOpacityTheControllerSets()
        {
            using (var game = new Game(server: false))
            {
                Example(game, 30);
                // The example window's back image is expected to report alpha 0.7, the opacity the
                // scene's controller sets.
                Assert.Contains("__main_window____back__ <960x200 at 0,-2 alpha 0.7>", ScreenText.Describe());
            }
        }

        /// <summary>The size of the sprite an image of the main layer draws.</summary>
        static string Drawn(NovelManager novel, string name)
        {
            // The rect of the sprite that the renderer draws, for example 100x50 for a picture
            // cropped to (0,0),(100,50).
            var r = ((Component)novel.ObjectSet.MainLayer().FindSprite(name)).GetComponent<SpriteRenderer>().sprite.rect;
            return r.width + "x" + r.height;
        }

        [Fact]
        public void EveryKindOfDefinedImageShowsItsPictureAtItsSize()
        {
            using (var game = new Game(server: false))
            {
                // Six sprites, a to f, stand at the screen centre with indices 0 to 5, each
                // showing one kind of image before the first word.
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
                // The merge places guide.webp (320x480) at (100,20) over rule.png, so the merged
                // sprite is 100+320 by 20+480, that is 420x500.
                Assert.Equal("420x500", Drawn(novel, "f"));
                // The patcheryt frame is shown as a BravonexBackImage, not a plain sprite.
                Assert.IsType<BravonexBackImage>(novel.ObjectSet.MainLayer().FindSprite("d"));

                // Twelve frames at 1/30 s make 400 ms, longer than one cycle of the anime's 100 ms
                // and 200 ms frames, so both sizes (rule.png 64x36 and guide.webp 320x480) appear.
                // Distinct and OrderBy make the check independent of which frame came first.
                var frames = Enumerable.Range(0, 12).Select(i => { game.Frames(1); return Drawn(novel, "c"); }).Distinct().OrderBy(x => x);
                Assert.Equal(new[] { "320x480", "64x36" }, frames);

                // The screen image wide has a layer of its own, named after its key and holding
                // its two pictures; sprite e draws that layer's texture.
                var wide = novel.ObjectSet.FindLayer("wide");
                // AddLayer is expected to reject the name wide view.
                Assert.Throws<Exception>(() => novel.ObjectSet.AddLayer("wide view", false));
                Assert.Equal(2, wide.AllImages().Count());
                Assert.Same(wide.Texture, ((Component)novel.ObjectSet.MainLayer().FindSprite("e")).GetComponent<Renderer>().material.mainTexture);
                Assert.Empty(Engine.Exceptions);
            }
        }

        /// <summary>
        /// Gives null when FindSprite gives null, which is what the hide check waits for.
        /// </summary>
        static SpriteRenderer Drawing(NovelManager novel, string name)
        {
            var image = novel.ObjectSet.MainLayer().FindSprite(name) as Component;
            return image == null ? null : image.GetComponent<SpriteRenderer>();
        }

        [Fact]
        public void ActsEffectsAndTransitionsRunOverTheirDurations()
        {
            using (var game = new Game(server: false))
            {
                // Play returns while the 300 ms show is mid-fade, with alpha strictly between 0
                // and 1.
                var novel = Play(game, "<image key='plain'><picture src='rule.png'/></image>",
                    "<layer name='__main__'><sprite name='a' x='640' y='360' index='0'/></layer>"
                    + "<act target='a' layer='__main__' duration='300'><show image='plain'/></act>"
                    + "<act target='a' layer='__main__' duration='300'><move x='100' y='50'/><enlarge x='2' y='2'/><blend alpha='0.5'/></act><wait duration='100'/>"
                    + "<act target='a' layer='__main__' duration='300'><wave x='10' frequency='2'/><quake amplitude='5' frequency='4'/></act>"
                    + "<effect target='__main__' duration='300'><quake amplitude='6' frequency='2'/></effect>"
                    + "<act target='a' layer='__main__' duration='100'><hide/></act><layer name='__main__'><sprite name='z' index='1'/></layer><act target='z' layer='__main__'><hide/></act>"
                    + "<layer name='next'><sprite name='b' x='640' y='360' index='0'/></layer><act target='b' layer='next'><show image='plain'/></act>"
                    + "<transition target='next' duration='300'><fade/></transition>"
                    + "<layer name='rule'/><transition target='rule' duration='300'><universal rule='rule.png' smoothness='0.2'/></transition>"
                    + "<layer name='blur'/><transition target='blur' duration='300'><nnblur pivotx='0.5' pivoty='0.5'/></transition>"
                    + "<window/><word id='1'>Done.</word>", until: n => Drawing(n, "a") != null && Drawing(n, "a").color.a > 0 && Drawing(n, "a").color.a < 1);
                var a = Drawing(novel, "a");
                Assert.InRange(a.color.a, 0.01f, 0.99f);
                // The move of x=100, y=50 ends at (1,-0.5): 100 pixels make one unit, and y points
                // down. Before that point x passes through values strictly between 0 and 1.
                Assert.True(game.Until(() => a.transform.localPosition.x > 0));
                Assert.InRange(a.transform.localPosition.x, 0.01f, 0.99f);
                Assert.True(game.Until(() => a.transform.localScale.x >= 2));
                Assert.Equal(new Vector3(1, -0.5f, 0), a.transform.localPosition);
                Assert.Equal(0.5f, a.color.a, 3);

                // The wave and quake act moves x away from 1. Once the layer effect has added
                // BravonexMove, the sprite is back at (1,-0.5), so the wave and quake leave no
                // lasting offset.
                Assert.True(game.Until(() => a.transform.localPosition.x != 1));
                Assert.True(game.Until(() => novel.ObjectSet.MainLayer().GetComponent<Bravonex.Layers.BravonexMove>() != null));
                Assert.Equal(new Vector3(1, -0.5f, 0), a.transform.localPosition);
                // After the hide the sprite is gone from the layer, so Drawing turns null.
                Assert.True(game.Until(() => Drawing(novel, "a") == null));
                var screen = novel.MainScreen.Material;
                // The three transitions run in script order on the main screen's material, each
                // swapping in its own shader with its parameters.
                Assert.True(game.Until(() => screen.shader.name == "Bravonex/Transition/CrossFade" && screen.GetFloat("_TransitionTime") > 0));
                Assert.True(game.Until(() => screen.shader.name == "Bravonex/Transition/Universal" && screen.GetTexture("_RuleTex") != null));
                Assert.Equal(0.2f, screen.GetFloat("_Smoothness"));
                Assert.True(game.Until(() => screen.shader.name == "Bravonex/Transition/NNBlur"));
                Assert.Equal(new Vector4(0.5f, 0.5f), screen.GetVector("_Pivot"));

                Assert.True(game.Until(() => novel.Text != null));
                // After the transitions only __main__ remains under ObjectSet, besides
                // __trashed__; the next, rule and blur layers are no longer there.
                Assert.Equal(new[] { "__main__" }, novel.ObjectSet.transform.Cast<Transform>().Select(t => t.name).Where(n => n != "__trashed__"));
                Assert.Same(novel.ObjectSet.MainLayer().Texture, screen.mainTexture);
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void TheWindowOfAStyleStreamsWordsWithTheCharsetsEffectAndCloses()
        {
            using (var game = new Game(server: false))
            {
                // The window style plain uses the frame image and a message box with line_height.
                // Word 1 uses the border charset, with a shadowed replace span; word 2 uses
                // shadow; the script then closes the window.
                var novel = Play(game, "<patcheryt key='frame' sizex='960' sizey='200' offset='16'><picture src='window.png'/></patcheryt>",
                    "<window style='plain'/><word id='1' charset='border'>Hello there.<span charset='shadow'><replace key='nobody'/></span></word><word id='2' charset='shadow'>Again.</word><window close='true' duration='100'/><wait duration='100'/>",
                    "<define type='style'><text key='default' color='#ffffffff' effect_color='#ff000000'/><charset key='default' font='Fonts/Novel' size='20'/>"
                    + "<charset key='border' font='Fonts/Novel' size='20' effect='border' width='2'/><charset key='shadow' font='Fonts/Novel' size='20' effect='shadow' radius='3' shadowx='2' shadowy='2'/>"
                    + "<window key='plain' x='640' y='560' image='frame'><message x='-400' y='0' width='800' height='150' line_height='30'/><speaker x='-400' y='-40' align='left'/></window></define>");
                var window = novel.WindowSet.MainLayer().FindSprite(Utility.MainWindowName) as BravonexTextContainer;
                Assert.Equal(new Vector3(-4, -2, 0), window.transform.localPosition); // the window at (640,560), its message box 400 to the left
                var text = window.GetComponentInChildren<BravonexText>();
                Assert.Equal("Hello there.", text.GetComponent<TextMesh>().text);
                var material = text.GetComponent<Renderer>().material;
                // Samples _Variable.x over 40 frames. It must take more than five distinct values,
                // never decrease, and end at 50.
                var shown = Enumerable.Range(0, 40).Select(i => { game.Frames(1); return material.GetVector("_Variable").x; }).Distinct().ToList();
                Assert.True(shown.Count > 5);
                Assert.Equal(shown.OrderBy(x => x), shown);
                Assert.Equal(50, shown.Last());
                Assert.IsType<RenderTexture>(material.GetTexture("_SubTex"));

                // Setting WindowOpacity reaches the single back image's colour alpha at once.
                novel.WindowOpacity = 0.5f;
                var back = novel.WindowSet.MainLayer().GetComponentsInChildren<BravonexBackImage>().Single();
                Assert.Equal(0.5f, back.GetComponent<SpriteRenderer>().color.a);

                novel.Next();
                Assert.True(game.Until(() => novel.WordId == 2));
                // Word 2 is drawn with the shadow charset, whose _EffectPosition is non-zero.
                Assert.NotEqual(Vector4.zero, window.GetComponentInChildren<BravonexText>().GetComponent<Renderer>().material.GetVector("_EffectPosition"));
                game.Frames(60);
                novel.Next();
                game.Frames(2);
                novel.Next();
                // Two more Next calls run through the close and the wait. Unity's == on a
                // destroyed object compares equal to null, which is what this Until waits for.
                Assert.True(game.Until(() => window == null));
                Assert.Empty(Engine.Exceptions);
            }
        }

        [Fact]
        public void InlineImagesStreamInTheWordsAndCapturesComeAtTheAskedSize()
        {
            using (var game = new Game(server: false))
            {
                var novel = Play(game, "<image key='star'><picture src='rule.png'/></image>",
                    "<layer name='__main__'><sprite name='a' x='640' y='360' index='0'/></layer><act target='a' layer='__main__'><show image='star'/></act>"
                    + "<window/><word id='1'>A <img key='star' alt='*' width='32' height='18'/> star.</word>");
                // Text uses the img's alt, *, in place of the picture.
                Assert.Equal("A * star.", novel.Text);
                Assert.True(game.Until(() => Object.FindObjectsOfType<BravonexTextImage>().FirstOrDefault() != null));
                var star = Object.FindObjectsOfType<BravonexTextImage>().FirstOrDefault();
                // The inline image splits the line into two text pieces around it.
                Assert.Equal(2, star.GetComponentInParent<BravonexTextContainer>().GetComponentsInChildren<BravonexText>().Length);

                // The captured texture's size equals SaturatedScreenSize.
                Assert.Equal(new Vector2(novel.CreateTexture().width, novel.CreateTexture().height), novel.SaturatedScreenSize);
                Texture2D thumb = null;
                // thumb is read on the very next line, so SnapScreen calls back before returning.
                novel.SnapScreen(new Vector2(120, 90), t => thumb = t);
                Assert.Equal(new Vector2(120, 90), new Vector2(thumb.width, thumb.height));
                RenderTexture preview = null;
                // SnapState calls back later, so the test waits for preview before checking its
                // size.
                novel.SnapState(novel.State, novel.Index.Table, t => preview = t);
                Assert.True(game.Until(() => preview != null));
                Assert.Equal(novel.SaturatedScreenSize, new Vector2(preview.width, preview.height));
                game.Frames(2);
                // A couple of frames later the __temporary__ child used for the capture is gone.
                Assert.Null(novel.transform.Find("__temporary__"));
                Assert.Empty(Engine.Exceptions);
            }
        }

        /// <summary>Keeps what the variables push to it.</summary>
        class Pushed : ActionVariables.Setter
        {
            /// <summary>
            /// The last value each setter received.
            /// </summary>
            public Vector2 Position, Scale; public Color Color; public int Index;
            public int Identifier { get { return 1; } }
            public bool SetPosition(Vector2 pos) { Position = pos; return true; }
            public bool SetScale(Vector2 size) { Scale = size; return true; }
            public bool SetColor(Color col) { Color = col; return true; }
            public bool SetIndex(int index) { Index = index; return true; }
            public void OnVariablesUpdate() { }
        }

        [Fact]
        public void ActionVariablesAddPositionsAndMultiplyScalesAndBlendsOverTheirOrigin()
        {
            // Positions add to the origin: (1,1) + (2,0) + (0,3) = (3,4). Scales multiply: (2,3) *
            // (0.5,1) = (1,3). Blends multiply per channel: (1,0.5,1,0.5) * (0.5,1,1,1) =
            // (0.5,0.5,1,0.5).
            var v = new ActionVariables("v") { PositionOrigin = new Vector2(1, 1), Index = 6 };
            var pushed = new Pushed();
            v.SetCallback(pushed);
            Vector2 was;
            // Each Add call returns a setter for its named entry and reports the entry's current
            // value through the out argument.
            v.AddPosition("move", out was)(new Vector2(2, 0));
            v.AddPosition("wave", out was)(new Vector2(0, 3));
            v.AddScale(null, out was)(new Vector2(2, 3));
            v.AddScale("other", out was)(new Vector2(0.5f, 1));
            Color before;
            v.AddBlend(null, out before)(new Color(1, 0.5f, 1, 0.5f));
            v.AddBlend("tint", out before)(new Color(0.5f, 1, 1, 1));
            // Reflesh pushes the combined values to the Pushed callback.
            v.Reflesh();
            Assert.Equal(new Vector2(3, 4), pushed.Position);
            Assert.Equal(new Vector2(1, 3), pushed.Scale);
            Assert.Equal(new Color(0.5f, 0.5f, 1, 0.5f), pushed.Color);
            Assert.Equal(6, pushed.Index);
            // Asking for move again reports its value, (2,0), in was.
            v.AddPosition("move", out was);
            Assert.Equal(new Vector2(2, 0), was);
        }

        /// <summary>
        /// Builds the action class named after the element, upper-casing its first letter (move
        /// gives Bravonex.XML.Action.Move). It evaluates the action on a fresh record sprite and
        /// applies the forward step, so the record ends up holding the action's end values.
        /// </summary>
        static Bravonex.Record.Sprite Forward(string action)
        {
            var sprite = new Bravonex.Record.Sprite("s", 0);
            var xml = XElement.Parse(action);
            var a = (Bravonex.XML.Action.ActionInterface)Activator.CreateInstance(typeof(Bravonex.XML.Action.Move).Assembly.GetType("Bravonex.XML.Action." + char.ToUpper(xml.Name.LocalName[0]) + xml.Name.LocalName.Substring(1)), xml);
            var step = a.Eval(sprite);
            // forward may be null; then the sprite keeps its initial record.
            if (step.forward != null) step.forward(sprite);
            return sprite;
        }

        [Fact]
        public void ActionsRecordTheirEasedEndAndCountersRunOverTheirDuration()
        {
            // A comma-decimal locale reads "0.5" as 0.5 too.
            using (Game.CommaDecimals())
            {
                Assert.Equal(new Vector2(1, -0.5f), Forward("<move x='100' y='50'/>").Position(ActionVariables.DefaultName));
                // An upward_convex move records no position.
                Assert.Null(Forward("<move x='100' easing_type='upward_convex'/>").Position(ActionVariables.DefaultName));
                Assert.Equal(new Vector2(2, 2), Forward("<enlarge x='2' y='2' easing_type='parabolic'/>").Scale(ActionVariables.DefaultName));
                Assert.Equal(0.5f, Forward("<blend alpha='0.5'/>").Blend(ActionVariables.DefaultName).Value.a);
                // An unknown easing type throws.
                Assert.ThrowsAny<Exception>(() => Forward("<move easing_type='bounce'/>"));
            }
            // Parabolic(2, 0) starts at 0, ends at 1, and at 0.25 is already at or above linear
            // progress.
            var ease = EasingBuilder.Parabolic(2, 0);
            Assert.Equal(0f, ease(0));
            Assert.Equal(1f, ease(1), 4);
            Assert.InRange(ease(0.25f), 0.25f, 1f);

            using (var game = new Game(server: false))
            {
                var seen = new System.Collections.Generic.List<float>();
                var ended = false;
                var counter = new UpdateCounter { Duration = 0.1f, CallUpdate = seen.Add, CallBack = () => ended = true };
                var phases = new System.Collections.Generic.List<float>();
                var fronts = 0;
                var cyclic = new CyclicCounter { Duration = 1, Frequency = 3, CallUpdate = phases.Add, CallFront = () => fronts++ };
                // The counters are ticked by hand after each frame, and not once HasEnded is true.
                // Forty frames at 1/30 s is about 1.33 s, longer than both durations.
                for (int i = 0; i < 40; i++) { game.Frames(1); if (!counter.HasEnded) counter.Update(); if (!cyclic.HasEnded) cyclic.Update(); }
                Assert.True(ended);
                Assert.Equal(seen.OrderBy(t => t), seen);
                Assert.Equal(1f, seen.Last());
                Assert.Equal(3, phases.Count(t => t == 1)); // each of the three cycles ends at 1
                // CallFront fires exactly once over the three cycles.
                Assert.Equal(1, fronts);
            }
        }

        [Fact]
        public void StylesParseTextCharsetsPositionsWindowsAndTemplates()
        {
            using (var game = new Game(server: false))
            {
                // The 1280x720 resolution turns pixel positions into units: the window at
                // (640,560) gives (0,-2), and its message at (-400,10) gives (-4,-0.1).
                var table = new Bravonex.Class.ConstantValueTable(null) { Resolution = new Vector2(1280, 720) };
                table.ParseStyle(XElement.Parse("<define type='style'><text key='t' color='#80ff0000' separating='space'/>"
                    + "<charset key='c' font='Fonts/Novel' size='24' effect='shadow' radius='2' shadowx='3' shadowy='4'/>"
                    + "<position key='p' top='10' left='20'/>"
                    + "<window key='w' x='640' y='560' image='frame'><message x='-400' y='10' width='700' height='120' line_height='30'/><speaker x='-400' y='-40' align='left'/></window>"
                    + "<template key='m'><speaker>Guide</speaker><body/><br/></template></define>"));
                // The colour is read as ARGB, so #80ff0000 gives red with alpha 128/255.
                Assert.Equal(new Color(1, 0, 0, 128 / 255f), table.FindTextStyle("t").Color);
                Assert.Equal(Bravonex.Class.StyleTable.Separating.space, table.FindTextStyle("t").Separating);
                // The shadow effect gives a ShadowFont.
                Assert.IsType<Bravonex.Lib.RenderedFont.ShadowFont>(table.FindCharStyle("c").Font);
                Assert.Equal(10f, table.FindTextPosition("p").Top);
                // A position side that is not set stays null.
                Assert.Null(table.FindTextPosition("p").Bottom);
                var w = table.FindWindowStyle("w");
                Assert.Equal(new Vector2(0, -2), w.Position);
                Assert.Equal(new Vector2(-4, -0.1f), w.Message.Position);
                Assert.Equal(700, w.Message.Width);
                Assert.Equal(TextAnchor.UpperLeft, w.Speaker.Anchor);
                // Template content before <body/> is kept in Before.
                Assert.Equal("speaker", ((XElement)table.FindTemplate("m").Before.Single()).Name.LocalName);
                // A define without a type, a window with no message, and a key containing a space
                // are all rejected.
                Assert.ThrowsAny<Exception>(() => table.ParseStyle(XElement.Parse("<define><text key='t'/></define>")));
                Assert.ThrowsAny<Exception>(() => table.ParseStyle(XElement.Parse("<define><window key='v' x='0' y='0'><speaker/></window></define>")));
                Assert.Throws<InvalidOperationException>(() => table.ParseStyle(XElement.Parse("<define><position key='p q' top='10' left='20'/></define>")));
            }
        }

        [Fact]
        public void AWebPFileDecodesThroughLibwebpIntoATextureOfItsSize()
        {
            byte[] bytes;
            // The Game is created only to reach the sample images under Application.dataPath, then
            // disposed.
            using (new Game(server: false)) bytes = File.ReadAllBytes(Path.Combine(Application.dataPath, "images", "guide.webp"));
            int w, h;
            WebPDecoder.WebPGetInfo(bytes, out w, out h);
            Assert.Equal(new[] { 320, 480 }, new[] { w, h });
            var tex = new WebPDecoder(bytes).Convert();
            Assert.Equal(TextureFormat.RGBA32, tex.format);
            var raw = tex.GetRawTextureData();
            Assert.Equal(320 * 480 * 4, raw.Length);
            // The first pixel's first byte lies between 220 and 240, and its fourth byte, alpha,
            // is 255.
            Assert.InRange(raw[0], 220, 240);
            Assert.Equal(255, raw[3]);
            Assert.Throws<WebPDecodeException>(() => new WebPDecoder(new byte[64]));
            Assert.Throws<WebPDecodeException>(() => new WebPDecoder(bytes).Merge(bytes, 10, 0)); // a tile past the canvas's right edge
        }
    }
}
