// The host's part: runs the frame loop in real time and reads the player's typed commands, one a line.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Set by the pause and resume commands; while it is true, Main skips Engine.Step but keeps
        /// taking commands, so resume can still arrive.
        /// </summary>
        static bool paused;
        const string Help = "commands: screen | click PATH | type PATH TEXT | slide PATH VALUE | key KEYCODE | hold KEYCODE | release KEYCODE | tap | pause | resume | wait SECONDS | quit";

        /// <summary>
        /// Arguments: "--save DIR" sets the save folder, and any other argument is taken as the
        /// scene to load, with the last one winning; with no arguments it starts at Splash.
        /// </summary>
        public static int Main(string[] args)
        {
            string scene = "Splash";
            string save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".taltalio");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
                else scene = args[i];
            }
            Scenes.Setup(save);
            Engine.RealTime = true;
            Engine.LoadScene(scene);
            Console.WriteLine(Help);

            var lines = new BlockingCollection<string>();
            // Console.ReadLine blocks, so a background thread reads the lines into a queue;
            // CompleteAdding at end of input lets the loop below stop once the queue is empty and
            // no wait is pending.
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();

            // Every iteration advances the engine by this fixed 1/30 s step, however long the
            // iteration really took.
            const float frame = 1 / 30f;
            double waitUntil = 0;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!Application.QuitRequested)
            {
                var start = clock.Elapsed.TotalSeconds;
                if (!paused) Engine.Step(frame);
                string line;
                // At most one command is run per frame, and only after the wait set by the
                // previous command has passed.
                if (clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out line))
                {
                    var w = Run(line.Trim());
                    if (w < 0) break;
                    waitUntil = clock.Elapsed.TotalSeconds + w;
                }
                else if (lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil) break;
                // Sleeps for the rest of the frame; for example, if the step and command took 0.01
                // s, it sleeps about 0.023 s. A slower frame gets no sleep, so the game then runs
                // behind real time.
                var rest = frame - (clock.Elapsed.TotalSeconds - start);
                if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>Runs one command; gives the seconds to wait before the next, or -1 to quit.</summary>
        static double Run(string line)
        {
            if (line == "") return 0;
            // Splits at the first space only, so "type Form/Name hello world" gives the command
            // "type" and the argument "Form/Name hello world", which the type case then splits
            // into the path and the text "hello world".
            var parts = line.Split(new[] { ' ' }, 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "screen": Console.Write(ScreenText.Describe()); break;
                case "click": if (!ScreenText.Click(arg)) Console.WriteLine("no such button: " + arg); break;
                case "type":
                    {
                        var p = arg.Split(new[] { ' ' }, 2);
                        if (!ScreenText.Type(p[0], p.Length > 1 ? p[1] : "")) Console.WriteLine("no such input field: " + p[0]);
                        break;
                    }
                case "slide":
                    {
                        var p = arg.Split(' ');
                        float v;
                        // The value is read with the invariant culture, so it must be written like
                        // "0.5"; a bad value and an unknown slider print the same message.
                        if (p.Length < 2 || !float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v) || !ScreenText.Slide(p[0], v)) Console.WriteLine("no such slider: " + arg);
                        break;
                    }
                case "hold":
                case "release":
                    {
                        KeyCode k;
                        // Key names are matched without case, so "space" gives KeyCode.Space.
                        if (!Enum.TryParse(arg, true, out k)) Console.WriteLine("no such key: " + arg);
                        else if (parts[0] == "hold") Input.HoldKey(k); else Input.ReleaseKey(k);
                        break;
                    }
                case "key":
                    {
                        KeyCode k;
                        if (Enum.TryParse(arg, true, out k)) Input.PressKey(k); else Console.WriteLine("no such key: " + arg);
                        break;
                    }
                // The tap lands at the centre of the screen.
                case "tap": Input.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f)); break;
                case "pause":
                case "resume":
                    // In the background a device runs no frames.
                    paused = parts[0] == "pause";
                    Engine.Pause(paused);
                    break;
                case "wait":
                    {
                        double s;
                        // An unreadable number gives a wait of 0, and frames keep running during
                        // any wait.
                        return double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s) ? s : 0;
                    }
                case "quit": return -1;
                default: Console.WriteLine(Help); break;
            }
            return 0;
        }
    }
}
