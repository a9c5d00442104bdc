/*
 * Drives the novel engine end to end through a Game fixture. Each runtime test opens a fresh Game
 * without the server, loads either the NovelExample scene or a throwaway data folder under the
 * save directory, and steps frames until a condition holds. Start writes an index with one
 * scenario listing scripts s0, s1 and so on, plus the shared Styles define, then waits for
 * NovelManager.New to hand back a manager. Other tests check pieces on their own: the expression
 * system over VarTables, path prefix parsing, and how the asset cache shares and sweeps, using the
 * Sized storage that loads at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Bravonex.Asset;
using Bravonex.Class;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;
using Bravonex.Scenario;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using XObject = Bravonex.Lib.Xkomachi.Object;
using static Tests.Game;

namespace Tests
{
    public class EngineTests
    {
        /// <summary>
        /// A tap anywhere moves from word 1 to word 2. F2 is pressed only to check that handling it
        /// adds nothing to Engine.Exceptions. F1 writes test.dat, and its root attributes record
        /// the scenario, script and word that were on screen.
        /// </summary>
        [Fact]
        public void ExampleSceneStartsFromTheIndexTapAdvancesAndF1WritesTheSave()
        {
            // With server: false the Game points APIBaseUrl at a port that was just freed, so
            // nothing answers there and the scene runs offline.
            using (var game = new Game(server: false))
            {
                var novel = Example(game);
                Assert.Equal("Novel example", novel.Meta["title"]);
                Assert.Equal(new Vector2(1280, 720), novel.NormalResolution);
                Assert.Equal("Opening", novel.Label);
                Assert.Equal(1, novel.WordId);
                Assert.Contains("\"This is the novel example.\"", ScreenText.Describe());

                Input.Tap(Vector2.zero);
                // Until steps frames until the condition holds or its frame limit (3000 by
                // default) runs out. It returns false instead of throwing, hence the Assert.True
                // around each call.
                Assert.True(game.Until(() => novel.WordId == 2));
                Assert.Equal(2, novel.WordId);
                Input.PressKey(KeyCode.F2);
                // The two frames give the key press time to be handled before Engine.Exceptions is
                // checked.
                game.Frames(2);
                Assert.Empty(Engine.Exceptions);

                Input.PressKey(KeyCode.F1);
                game.Frames(2);
                // The save is read as UTF-16 (Encoding.Unicode) before XML parsing. Its ids are
                // lowercase (example, opening), while Label above reports Opening.
                var save = XDocument.Parse(Encoding.Unicode.GetString(File.ReadAllBytes(Path.Combine(game.SaveDir, "test.dat")))).Root;
                Assert.Equal("example", save.Attribute("scenarioId").Value);
                Assert.Equal("opening", save.Attribute("scriptId").Value);
                Assert.Equal("2", save.Attribute("wordId").Value);
            }
        }

        /// <summary>
        /// The first Next while word 2 is still streaming only completes the line: the word id
        /// stays 2 and no select starts. A later, full Next moves on to the select.
        /// </summary>
        [Fact]
        public void WordsGiveTheirTextAndSpeakerAndTheFirstNextCompletesTheLine()
        {
            using (var game = new Game(server: false))
            {
                var novel = Example(game);
                Assert.Equal("Guide", novel.Speaker);
                // The \\n in the expected text is a backslash followed by n, kept as two
                // characters, as the script holds it.
                Assert.Equal("Welcome, Kokoro Pyon Pyon.\\nThis is the novel example.", novel.Text);

                var lines = new List<string>();
                var selects = 0;
                novel.OnWordStart = (id, text) => lines.Add(id + ":" + text);
                novel.OnSelectStart = options => selects++;
                // Set before the first Next so that word 2 is still being shown two frames later,
                // when the second Next arrives.
                novel.MessageDuration = 1f;
                novel.Next();
                game.Frames(2);
                // OnWordStart fires once, for word 2, with its id and its full text.
                Assert.Equal(new[] { "2:Where shall we go first? (tap or press a number)" }, lines);
                novel.Next();
                game.Frames(2);
                Assert.Equal(2, novel.WordId);
                Assert.Equal(0, selects);
                // Next waits 100 frames after calling, so this call starts from a finished line
                // and reaches the select.
                Next(game, novel);
                Assert.True(game.Until(() => selects == 1));
            }
        }

        [Fact]
        public void EmptySpansAndIgnoresAddNoTextAndAnOptionWithoutTextHasNone()
        {
            using (var game = new Game(server: false))
            {
                // An empty span and an ignore element add nothing, so the word's text is just
                // Quiet. The only option has a target but no text.
                var novel = Start(game, "<script><window/><word id='1'>Quiet<span/><ignore/></word><select><option target='s0'/></select></script>");
                List<Option> options = null;
                novel.OnSelectStart = o => options = o.ToList();
                Assert.True(game.Until(() => novel.Text == "Quiet"));
                // The 100 frames let the line finish showing, so the Next below moves on instead
                // of completing the line.
                game.Frames(100);
                Next(game, novel);
                Assert.True(game.Until(() => options != null));
                // An option without text reports null, not an empty string.
                Assert.Null(options.Single().Text);
            }
        }

        [Fact]
        public void SelectListsTheVisibleOptionsAndTheChosenOneGoesOnAtItsTarget()
        {
            using (var game = new Game(server: false))
            {
                var novel = Example(game);
                List<Option> options = null;
                novel.OnSelectStart = o => options = o.ToList();
                // The first Next leaves word 1 for word 2, and the second reaches the select that
                // fills options.
                Next(game, novel);
                Next(game, novel);
                Assert.NotNull(options);
                Assert.Equal(new[] { "The garden", "The library" }, options.Select(o => o.Text));
                // The disabled library option is still listed. Calling it throws, while calling
                // the enabled garden option goes on at its target, the Garden label.
                Assert.Equal(new[] { true, false }, options.Select(o => o.Enabled));
                Assert.Throws<Exception>(() => options[1].Call());

                options[0].Call();
                Assert.True(game.Until(() => novel.Text == "The garden is quiet."));
                Assert.Equal("Garden", novel.Label);
            }
        }

        /// <summary>
        /// Follows the garden branch through variables, an event, a goto to the Library label and
        /// finally a scene switch. Before each Next it waits 100 frames so the current line is
        /// whole.
        /// </summary>
        [Fact]
        public void FlowRunsVariablesThreadsEventsGotoAndTheSceneSwitch()
        {
            using (var game = new Game(server: false))
            {
                var novel = Example(game);
                Option garden = null;
                var events = new List<Dictionary<string, string>>();
                string scene = null;
                novel.OnSelectStart = o => garden = o.First();
                novel.OnEventCall = e => events.Add(e);
                novel.OnSwitchScene = s => scene = s;
                Next(game, novel);
                Next(game, novel);
                Assert.NotNull(garden);
                garden.Call();
                Assert.True(game.Until(() => novel.WordId == 3));
                // By word 3 the garden branch has set the global garden to 1 and the local flowers
                // to 3.
                Assert.Equal(1, Int(novel.GlobalState["garden"]));
                Assert.Equal(3, Int(novel.State.LocalValues["flowers"]));

                game.Frames(100);
                Next(game, novel);
                Assert.True(game.Until(() => novel.WordId == 5));
                Assert.Equal("Library", novel.Label);
                // Between word 3 and word 5 the flow jumps to Library and fires exactly one event,
                // which carries mood=calm.
                Assert.Equal("calm", events.Single()["mood"]);

                game.Frames(100);
                Next(game, novel);
                Assert.True(game.Until(() => novel.WordId == 6));
                game.Frames(100);
                Next(game, novel);
                // The last Next ends the example with a switch to the Title scene, reported
                // through OnSwitchScene.
                Assert.True(game.Until(() => scene != null));
                Assert.Equal("Title", scene);
            }
        }

        /// <summary>
        /// Default text, charset and window styles shared by the data-folder tests, for the scripts
        /// that use a bare &lt;window/&gt; and name no style.
        /// </summary>
        const string Styles =
            "<define type='style'><text key='default'/><charset key='default' font='Fonts/Novel' size='20'/>"
            + "<window key='default' x='640' y='560'><message/><speaker x='0' y='0'/></window></define>";

        /// <summary>
        /// The index lists s.xml, but only the remote folder has it. The script still plays, and
        /// RemoteLocation's LocalPath for it then names a file that exists. The second half checks
        /// that an empty remote file ends in the error callback.
        /// </summary>
        [Fact]
        public void AScriptMissingFromTheDataFolderIsDownloadedFromTheRemoteRootIntoTheCache()
        {
            using (var game = new Game(server: false))
            {
                var data = Directory.CreateDirectory(Path.Combine(game.SaveDir, "data")).FullName;
                var remote = Directory.CreateDirectory(Path.Combine(game.SaveDir, "remote")).FullName;
                // dataPath is pointed at the fresh folder so that the index.xml written there is
                // the one read.
                Application.dataPath = data;
                File.WriteAllText(Path.Combine(data, "index.xml"), "<index><meta name='initialScenario' content='s'/>"
                    + "<define type='script'><scenario id='a'><script id='s' src='s.xml'/></scenario></define>" + Styles + "</index>");
                File.WriteAllText(Path.Combine(remote, "s.xml"), "<script><window/><word id='7'>From afar.</word></script>");

                NovelManager novel = null;
                NovelManager.New("file://" + remote, "index.xml", new VarTable(), n => novel = n);
                Assert.True(game.Until(() => novel != null && novel.Text == "From afar."));
                Assert.True(File.Exists(new RemoteLocation("file://" + remote, "s.xml").LocalPath));

                File.WriteAllText(Path.Combine(remote, "empty.xml"), "");
                var failed = false;
                // The success callback is null here, so only failed can change; the test waits for
                // it to become true.
                BravonexAssetCache.Instance.CreateFactoryByStorategy(CreateText.New("file://" + remote, "empty.xml")).Download(true, null, () => failed = true);
                Assert.True(game.Until(() => failed));
            }
        }

        /// <summary>A novel started on the given scripts (s0, s1...; s0 first) in a data folder of its own.</summary>
        static NovelManager Start(Game game, params string[] scripts)
        {
            // Directory.CreateDirectory on an existing folder does nothing, so a caller may create
            // it first and write files into it.
            var data = Directory.CreateDirectory(Path.Combine(game.SaveDir, "data")).FullName;
            Application.dataPath = data;
            // Script i gets id s{i} and file s{i}.xml, and initialScenario is always s0. For two
            // scripts this yields <script id='s0' src='s0.xml'/><script id='s1' src='s1.xml'/>, so
            // s1 is reachable only by its id.
            File.WriteAllText(Path.Combine(data, "index.xml"), "<index><meta name='initialScenario' content='s0'/><define type='script'><scenario id='a'>"
                + string.Concat(scripts.Select((s, i) => "<script id='s" + i + "' src='s" + i + ".xml'/>")) + "</scenario></define>" + Styles + "</index>");
            for (int i = 0; i < scripts.Length; i++) File.WriteAllText(Path.Combine(data, "s" + i + ".xml"), scripts[i]);
            NovelManager novel = null;
            NovelManager.New("file://" + data, "index.xml", new VarTable(), n => novel = n);
            // Returns as soon as the manager exists; callers wait for text or other state
            // themselves.
            Assert.True(game.Until(() => novel != null));
            return novel;
        }

        /// <summary>
        /// The first script's words are split into batches and must come out in file order, so the
        /// first text seen is w1. The second script is cut off mid-element, and loading it must
        /// still call its completion callback.
        /// </summary>
        [Fact]
        public void BatchesConvertInFileOrderAfterAnIncludeAndABrokenScriptStillEndsItsLoad()
        {
            using (var game = new Game(server: false))
            {
                // inc.xml goes into the same data folder that Start then passes to
                // NovelManager.New as its root, where the remote:inc.xml include below looks for
                // it.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(game.SaveDir, "data")).FullName, "inc.xml"), "<inc/>");
                // The window and 59 words fill the include's batch of 60; the last word is a batch of its own.
                var words = string.Concat(Enumerable.Range(1, 59).Select(i => "<word id='" + i + "'>w" + i + "</word>"));
                // The second script stops at "Cut" with its word and script elements never closed,
                // so it is not well-formed XML.
                var novel = Start(game, "<script><include src='remote:inc.xml'/><window/>" + words + "<word id='99'>Last</word></script>", "<script><word id='1'>Cut");
                Assert.True(game.Until(() => novel.Text != null));
                Assert.Equal("w1", novel.Text);

                var loaded = false;
                // s1 is loaded directly through the index table; the test only needs the callback
                // to fire, not any text.
                novel.Index.Table.FindScenarioScript("s1", novel).Load(0, () => loaded = true);
                Assert.True(game.Until(() => loaded));
            }
        }

        /// <summary>
        /// The index pulls definitions from nested includes. The location meta sends one.xml to the
        /// remote folder, while two.xml, included from one.xml, is read from the data folder. Both
        /// end up in the index table, and a script's table falls back to it.
        /// </summary>
        [Fact]
        public void IndexDefinesAndNestedIncludesFillTheTablesAndScriptsFallBackToTheIndex()
        {
            using (var game = new Game(server: false))
            {
                var data = Directory.CreateDirectory(Path.Combine(game.SaveDir, "data")).FullName;
                Application.dataPath = data;
                var remote = Directory.CreateDirectory(Path.Combine(game.SaveDir, "remote")).FullName;
                // one.xml exists only in remote and two.xml only in data, so both folders must be
                // consulted for the expression and the window style to be found.
                File.WriteAllText(Path.Combine(data, "index.xml"), "<index><meta name='initialScenario' content='s'/><meta name='resolution' content='640x480'/><meta name='location' content='file://" + remote + "'/>"
                    + "<define type='script'><scenario id='a'><script id='s' src='s.xml'/></scenario></define><include src='one.xml'/></index>");
                File.WriteAllText(Path.Combine(remote, "one.xml"), "<one><include src='two.xml'/>" + Styles + "</one>");
                File.WriteAllText(Path.Combine(data, "two.xml"), "<two><define type='expression'><expression key='yes'><bool value='true'/></expression></define></two>");
                File.WriteAllText(Path.Combine(data, "bad.xml"), "<index><meta name='resolution' content='640x480'/></index>");

                var index = new XMLIndex();
                var loaded = false;
                index.Load("file://" + data, "index.xml", new ConstantValueTable(null), false, () => loaded = true);
                Assert.True(game.Until(() => loaded));
                Assert.Equal("s", index.InitialScenario);
                Assert.Equal(new Vector2(640, 480), index.Resolution);
                Assert.NotNull(index.Table.FindExpression("yes"));
                Assert.NotNull(index.Table.FindWindowStyle("default"));
                var script = index.Table.FindScenarioScript("s", null);
                // The script's own table lacks expression yes, yet finds it through the index
                // table.
                Assert.NotNull(script.Table.FindExpression("yes"));
                // ParseScript rejects a bare define element.
                Assert.Throws<Exception>(() => script.Table.ParseScript(new XElement("define")));
                // An unknown script id throws instead of returning null.
                Assert.Throws<Exception>(() => index.Table.FindScenarioScript("nothing", null));

                // bad.xml has no initialScenario meta. The error shows up in Engine.Exceptions,
                // not as a throw from Load, so the test waits on frames for that message.
                new XMLIndex().Load("file://" + data, "bad.xml", new ConstantValueTable(null), false, () => { });
                Assert.True(game.Until(() => Engine.Exceptions.Any(e => e.Message == "Initial scenario is not set.")));
            }
        }

        [Fact]
        public void ExpressionsReadAndWriteLocalAndGlobalTables()
        {
            // No Game is needed: the expression system runs on plain tables. store and load use
            // the local table, write and read the global one.
            var global = new VarTable();
            var local = new VarTable();
            var system = new XSystem(global, local);
            Func<string, XObject> eval = xml => system.Parse(XElement.Parse(xml)).Eval();

            eval("<store name='n'><plus><int value='2'/><int value='3'/></plus></store>");
            eval("<write name='g'><bool value='true'/></write>");
            Assert.Equal(5, Int(local["n"]));
            Assert.Equal(5, Int(eval("<load name='n'/>")));
            Assert.True(((IBoolType)eval("<read name='g'/>")).ToBool());
            // g exists only in the global table, so load, which reads the local one, gives
            // NilType.
            Assert.IsType<NilType>(eval("<load name='g'/>"));
            // n is 5, so 5 = 5 and 1 < 5 both hold and the and is true.
            Assert.True(((IBoolType)eval("<and><equal><load name='n'/><int value='5'/></equal><less><int value='1'/><load name='n'/></less></and>")).ToBool());
            // not of the true global g is false, and reading a missing global counts as false
            // here, so the or is false.
            Assert.False(((IBoolType)eval("<or><not><read name='g'/></not><read name='missing'/></or>")).ToBool());
            Assert.ThrowsAny<Exception>(() => eval("<times/>"));

            // ToBytes and the byte constructor round-trip the local table. at throws
            // NoValueOnTable for g, which only the global table held.
            var copy = new VarTable(local.ToBytes());
            Assert.Equal(5, Int(copy.at("n")));
            Assert.Throws<NoValueOnTable>(() => copy.at("g"));
        }

        [Fact]
        public void PathsPickTheirLocationByPrefix()
        {
            // Only the first colon separates prefix from path, so remote:a:b keeps a:b. Full
            // http(s) and file URLs keep the whole string as the path; a name with no prefix is
            // other, and null throws.
            Assert.Equal(LocateType.local, new ParsedPath("local:a/b.xml").Type);
            Assert.Equal("a/b.xml", new ParsedPath("local:a/b.xml").Path);
            Assert.Equal(LocateType.streaming, new ParsedPath("stream:b.xml").Type);
            Assert.Equal(LocateType.resource, new ParsedPath("resource:Title/x.xml").Type);
            Assert.Equal(LocateType.remote, new ParsedPath("remote:a:b").Type);
            Assert.Equal("a:b", new ParsedPath("remote:a:b").Path);
            Assert.Equal(LocateType.remoteUrl, new ParsedPath("https://h/x.xml").Type);
            Assert.Equal("https://h/x.xml", new ParsedPath("https://h/x.xml").Path);
            Assert.Equal(LocateType.localUrl, new ParsedPath("file:///x.xml").Type);
            Assert.Equal(LocateType.other, new ParsedPath("x.xml").Type);
            Assert.Throws<Exception>(() => new ParsedPath(null));
        }

        /// <summary>An asset of a given size that loads at once.</summary>
        class Sized : IAssetStorategy<string>
        {
            readonly string id; readonly long size;
            /// <summary>
            /// Counts Unload calls so the sweep test can see which asset was released.
            /// </summary>
            public int Unloads;
            public Sized(string id, long size) { this.id = id; this.size = size; }
            public string Id { get { return id; } }
            public bool IsOnLocal { get { return true; } }
            /// <summary>
            /// Every asset reports the size given at construction; 600 &lt;&lt; 10 is 614400.
            /// </summary>
            public long LoadSize(string asset) { return size; }
            /// <summary>
            /// Download and Load call back at once, so factories built on a Sized never wait for a
            /// frame.
            /// </summary>
            public void Download(bool beforeLoading, System.Action callback, System.Action onError) { callback(); }
            public void Load(AssetInstance<string> instance, Action<string> callback) { callback(id); }
            public void Unload(string asset) { Unloads++; }
        }

        /// <summary>
        /// NoInlining keeps the instance from Create inside this call's frame. Nothing in the
        /// calling test then holds it, so GC.Collect can reclaim it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void Use(AssetFactory<string> factory) { factory.Create(); }

        [Fact]
        public void TheCacheSharesContainersByIdAndSweepsTheLeastRecentlyUsedFirst()
        {
            using (var game = new Game(server: false))
            {
                var cache = BravonexAssetCache.Instance;
                // With Capacity cut to 1, the two assets' reported sizes exceed it, and the sweep
                // must release one.
                cache.Capacity = 1;
                var old = new Sized("old", 600 << 10);
                var recent = new Sized("recent", 600 << 10);
                var oldFactory = cache.CreateFactoryByStorategy(old);
                Use(oldFactory);
                // The frames between old's use and recent's give the cache an order for
                // least-recently-used.
                game.Frames(2);
                var recentFactory = cache.CreateFactoryByStorategy(recent);
                var kept = recentFactory.Create();
                Assert.Equal("recent", kept.Asset);
                // A new storage with the same id but a different size gets the existing factory's
                // Id: containers are shared by id.
                Assert.Equal(oldFactory.Id, cache.CreateFactoryByStorategy(new Sized("old", 1)).Id);
                // The collection drops old's unreferenced instance, while kept stays reachable
                // through the GC.KeepAlive below.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                cache.Sweep();
                // Only old, the least recently used and no longer held, is unloaded; recent, still
                // held through kept, is not.
                Assert.Equal(1, old.Unloads);
                Assert.Equal(0, recent.Unloads);
                GC.KeepAlive(kept);
            }
        }
    }
}
