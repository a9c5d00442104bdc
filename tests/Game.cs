using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UnityEngine;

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

        public void Dispose()
        {
            Engine.Reset();
            if (Server != null) { Server.StopAsync().Wait(); ((IDisposable)Server).Dispose(); }
        }
    }
}
