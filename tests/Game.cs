using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh start of the game for one test: a new save folder, the game's static state as at
    /// launch, the player's scenes, and the stand-in game server in-process on a free port.
    /// </summary>
    public sealed class Game : IDisposable
    {
        // Kept after the test: loads the engine started on worker threads may still read from it.
        public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "taltalio-test-" + Guid.NewGuid().ToString("N"));
        public WebApplication Server;
        public string ServerUrl;

        public Game(bool server = true, string serverData = null)
        {
            Engine.Reset();
            Player.Scenes.Setup(SaveDir);
            ResetStatics();
            Debug.Quiet = true;
            if (server)
            {
                string dataPath = null;
                if (serverData != null) File.WriteAllText(dataPath = Path.Combine(SaveDir, "server.json"), serverData);
                Server = GameServer.GameServerHost.Start("http://127.0.0.1:0", dataPath);
                ServerUrl = Server.Urls.First();
            }
            else
            {
                // A port that was just free: nothing answers there.
                var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                l.Start();
                ServerUrl = "http://127.0.0.1:" + ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
            }
            NovelConstants.Instance.APIBaseUrl = ServerUrl + "/novel/api/";
        }

        static Dictionary<FieldInfo, object> launch;

        /// <summary>Static fields as at launch (their values when first read, after the type initializers ran).</summary>
        public static void ResetStatics()
        {
            if (launch == null)
            {
                launch = new Dictionary<FieldInfo, object>();
                var names = new[] { "Assembly-CSharp", "EasySave2", "AndroidNative", "AmazonIAP", "JavaPlugins", "Tapjoy" };
                foreach (var asm in names.Select(n => Assembly.Load(n)))
                    foreach (var t in asm.GetTypes().Where(t => !t.ContainsGenericParameters))
                        foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                            if (!f.IsLiteral && !f.IsInitOnly) launch[f] = f.GetValue(null);
            }
            foreach (var pair in launch) pair.Key.SetValue(null, pair.Value);
        }

        public void Load(string scene) { Engine.LoadScene(scene); }

        public bool Until(Func<bool> condition, int frames = 3000) { var ok = Engine.StepUntil(condition, frames); if (!ok) foreach (var e in Engine.Exceptions) Console.WriteLine("EXC " + e); return ok; }

        public void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(1 / 30f); }

        public GameObject Find(string path) { return Engine.Find(path); }

        public void Click(string path)
        {
            if (!ScreenText.Click(path)) throw new InvalidOperationException("nothing to click at " + path + "\n" + ScreenText.Describe());
        }

        /// <summary>The example scene up to its manager's first line, after the given frames (a fast line is shown whole after 100).</summary>
        public static NovelManager Example(Game game, int frames = 100)
        {
            game.Load("NovelExample");
            NovelManager novel = null;
            Assert.True(game.Until(() => (novel = Object.FindObjectsOfType<NovelManager>().FirstOrDefault()) != null && novel.Text != null));
            game.Frames(frames);
            return novel;
        }

        /// <summary>Next, then frames (the frame after a Next is not played; a fast line is shown whole after them).</summary>
        public static void Next(Game game, NovelManager novel) { novel.Next(); game.Frames(100); }

        public static int Int(Bravonex.Lib.Xkomachi.Object o) { return ((Bravonex.Lib.Xkomachi.IIntType)o).ToInt(); }

        /// <summary>Whether a text shows the given words (under an object of the given name, if one is named).</summary>
        public static bool Shows(string text, string parent = null) { return Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text == text && (parent == null || t.transform.parent.name == parent)); }

        /// <summary>Registers on the game server as start-up does.</summary>
        public static void Register(Game game)
        {
            LULocalization.Init();
            LanmeTia.Networking.NovelAPI.Init(NovelConstants.Instance.APIBaseUrl, SystemInfo.deviceUniqueIdentifier, NovelConstants.Instance.NovelId, NovelConstants.Instance.Version);
            var registered = false;
            LanmeTia.Networking.NovelAPI.SendRegister("en", d => registered = true, null);
            Assert.True(game.Until(() => registered));
        }

        /// <summary>A device whose locale writes a comma for the decimal point, until disposed.</summary>
        public static IDisposable CommaDecimals()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            return new Undo(() => System.Globalization.CultureInfo.CurrentCulture = culture);
        }

        sealed class Undo : IDisposable
        {
            readonly Action undo;
            public Undo(Action undo) { this.undo = undo; }
            public void Dispose() { undo(); }
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Server != null) { Server.StopAsync().Wait(); ((IDisposable)Server).Dispose(); }
        }
    }
}
