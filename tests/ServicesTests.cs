/*
 * Tests the game's services: push registration, event dispatch, the share, URL and alarm plugins,
 * the LRU cache, file routines and iterator tasks. Tests that talk to the in-process server create
 * `new Game()` and check what the server received through ServerForms. All other tests pass
 * server: false. Game.Until steps the game until a condition holds, and each test asserts its
 * result so that a timeout fails the test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Aiming.IteratorTasks;
using JavaPlugins;
using LanmeTia;
using LanmeTia.Caching;
using LanmeTia.IO;
using LanmeTia.Networking;
using Microsoft.AspNetCore.Http;
using NovelData;
using UnityEngine;
using Xunit;
using Status = LanmeTiaPushNotification.Status;

namespace Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// Google ids carry "gcm:" and check Play Services once. Kindle ids carry "adm:" and never
        /// check it.
        /// </summary>
        [Theory]
        [InlineData(AndroidType.Google, "gcm:", 1)]
        [InlineData(AndroidType.Kindle, "adm:", 0)]
        public void PushIdReachesTheServerAndResumeIsSent(AndroidType type, string prefix, int playServicesChecks)
        {
            using (var server = new ServerForms())
            using (var game = new Game())
            {
                LanmeTiaSetting.Load().AndroidType = type;
                SaveManager.Instance.GainDailyBonusInLife(10);
                game.Load("Splash");
                // A form at the device_id endpoint shows that registration reached the server.
                Assert.True(game.Until(() => server.Form("device_id") != null));
                Assert.Equal(Status.RegisterCompleted, LanmeTiaPushNotification.Instance.State);
                Assert.StartsWith(prefix, LanmeTiaPushNotification.Instance.RegistrationID);
                // The server must receive exactly the registration id the client holds.
                Assert.Equal(LanmeTiaPushNotification.Instance.RegistrationID, server.Form("device_id")["device_id"]);

                // Unpausing the engine must post to the resume endpoint. Play Services is counted
                // only by then.
                Engine.Pause(false);
                Assert.True(game.Until(() => server.Form("resume") != null));
                Assert.Equal(playServicesChecks, GcmUtility.PlayServicesChecks);
            }
        }

        /// <summary>
        /// Each case fails in its own way: a sender id that is not a number, or the type cast from
        /// 2 paired with a numeric id.
        /// </summary>
        [Theory]
        [InlineData(AndroidType.Google, "not a number")]
        [InlineData((AndroidType)2, "1234567890")]
        public void FailedPushRegistrationSetsTheFailedState(AndroidType type, string senderId)
        {
            using (var game = new Game(server: false))
            {
                LanmeTiaSetting.Load().AndroidType = type;
                LanmeTiaSetting.Load().GCM_SENDER_ID = senderId;
                LanmeTiaPushNotification.Instance.Register();
                Assert.True(game.Until(() => LanmeTiaPushNotification.Instance.State == Status.RegisterFailed));
                // A failed registration keeps no id.
                Assert.Null(LanmeTiaPushNotification.Instance.RegistrationID);
            }
        }

        [Fact]
        public void DispatchedEventReachesItsHandlers()
        {
            using (var game = new Game(server: false))
            {
                string body = null;
                LanmeTiaEventDispatcher.Instance.onPause += (sender, a) => body = a.Body;
                // The string becomes CustomEventArgs<string> by a cast. The name "onPause" routes
                // it to the onPause handlers, which read it back as Body.
                LanmeTiaEventDispatcher.Instance.DispatchEvent("onPause", null, (CustomEventArgs<string>)"pause");
                Assert.Equal("pause", body);
            }
        }

        [Fact]
        public void ShareItemSharesTextOrImageAndOpenUrlOpens()
        {
            using (var game = new Game(server: false))
            {
                var item = new GameObject("Share").AddComponent<ShareItem>();
                item.Text = "I got a jewel";
                item.SendShare();
                // A text-only share passes the text, a null image and an empty third value.
                Assert.Equal(new[] { "I got a jewel", null, "" }, JavaPlugins.Utility.LastShare);

                // Once an image is set, sharing goes through ShareUtil, which writes the bytes to
                // a file. The test reads that file back to compare.
                item.Image = new byte[] { 1, 2, 3 };
                item.SendShare();
                Assert.Equal("I got a jewel", ShareUtil.LastText);
                Assert.Equal(item.Image, System.IO.File.ReadAllBytes(ShareUtil.LastImagePath));

                var link = item.gameObject.AddComponent<OpenURL>();
                link.url = "http://localhost/taltalio";
                link.Open();
                Assert.Equal(link.url, Application.OpenedURLs.Last());
            }
        }

        [Fact]
        public void AlarmIsSetAndCancelled()
        {
            using (var game = new Game(server: false))
            {
                var alarm = new AndroidAlarm();
                alarm.Register(new DateTime(2030, 1, 2, 21, 5, 0), "Taltalio", "Your jewels are waiting", "icon.png", "bell.wav");
                var set = AlarmUtility.Current;
                // Only the hour and minute of the date are kept, and the file extensions are
                // dropped: "icon.png" becomes "icon" and "bell.wav" becomes "bell".
                Assert.Equal(new object[] { 21, 5, "Taltalio", "Your jewels are waiting", "icon", "bell" },
                    new object[] { set.Hour, set.Minute, set.Title, set.Text, set.Icon, set.Sound });
                alarm.UnRegister();
                Assert.Null(AlarmUtility.Current);
            }
        }

        [Fact]
        public void CacheReleasesTheLeastRecentlyUsedOverItsSize()
        {
            var released = new List<string>();
            // Each key loads as itself doubled, and its size is the value's length. "ab" and "cd"
            // give 4 + 4 = 8, within the limit of 10, and the second Get of "ab" makes it the most
            // recent.
            var cache = new LruCache<string, string>(key => key + key, released.Add, value => (ulong)value.Length);
            cache.CacheLimit = 10;
            cache.Get("ab");
            cache.Get("cd");
            cache.Get("ab");
            Assert.Empty(released);
            // Adding "efef" brings the total to 12, over the limit, so the least recently used
            // entry "cdcd" is released and 8 remains.
            Assert.Equal("efef", cache.Get("ef"));
            Assert.Equal(new[] { "cdcd" }, released);
            // A 12-character value, larger than the whole limit, is still returned and is not
            // among the released values at this point.
            Assert.DoesNotContain(cache.Get("abcdef"), released);
        }

        [Fact]
        public void FileRoutinesListAndMeasureAFolder()
        {
            // A unique folder under temp keeps runs from sharing files.
            var dir = Path.Combine(Path.GetTempPath(), "taltalio-files-" + Guid.NewGuid().ToString("N"));
            LanmeTia.IO.Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "a.bin");
            // Five zero bytes, so the measured size must be 5.
            LanmeTia.IO.File.WriteAllBytes(file, new byte[5]);

            Assert.Equal(new[] { file }, new GetFilesRoutine(dir).Result);
            Assert.Equal(5UL, new GetSizeRoutine(file).Result);
            IEnumerable<string> files = null;
            // The callbacks are checked right after the calls, so they must run before
            // GetFilesAsync and GetSizeAsync return.
            FileUtil.GetFilesAsync(dir, f => files = f, null);
            Assert.Equal(new[] { file }, files);
            Exception error = null;
            // A missing file reaches the error callback as FileNotFoundException instead of being
            // thrown.
            FileUtil.GetSizeAsync(Path.Combine(dir, "missing"), size => { }, e => error = e);
            Assert.IsType<FileNotFoundException>(error);

            LanmeTia.IO.File.Delete(file);
            LanmeTia.IO.Directory.Delete(dir);
            Assert.False(LanmeTia.IO.Directory.Exists(dir));
        }

        [Fact]
        public void TaskContinuesWithTheResultOfAnHttpTask()
        {
            using (var game = new Game())
            {
                int length = 0;
                // Called without a secret, the start API answers with text containing "secret
                // missing". The continuation turns that text into its length and anything else
                // into -1, so a positive length proves it saw the server's reply.
                var task = WWWTaskFactory.Text(game.ServerUrl + "/novel/api/api_start.php")
                    .ContinueWith(text => text.Contains("secret missing") ? text.Length : -1)
                    .OnComplete(t => length = t.Result);
                LanmeTiaEventDispatcher.Instance.StartCoroutine(task);
                Assert.True(game.Until(() => task.IsDone));
                Assert.True(length > 0);

                // A file the server lacks faults the task, and the error message begins with the
                // 404 status.
                var missing = WWWTaskFactory.Text(game.ServerUrl + "/novel/missing.txt");
                LanmeTiaEventDispatcher.Instance.StartCoroutine(missing);
                Assert.True(game.Until(() => missing.IsDone));
                Assert.Equal(TaskStatus.Faulted, missing.Status);
                Assert.StartsWith("404", missing.Error.Message);
            }
        }

        [Fact]
        public void FailedTaskSkipsItsContinuationAndReportsTheError()
        {
            using (var game = new Game(server: false))
            {
                var ran = false;
                InvalidOperationException error = null;
                // The body throws, so the continuation is skipped and the error reaches the
                // OnError handler for its type.
                var task = new FuncTask<int>(() => { throw new InvalidOperationException("no"); })
                    .ContinueWith(x => ran = true, false)
                    .OnError<InvalidOperationException>(e => error = e)
                    .Start(BackgroundTaskRunner.Instance);
                Assert.True(game.Until(() => task.IsDone));
                Assert.Equal(TaskStatus.Faulted, task.Status);
                Assert.Equal("no", error.Message);
                Assert.False(ran);
            }
        }

        [Fact]
        public void FailedParallelWorkAndATimedOutWaitEndTheirTasks()
        {
            using (var game = new Game(server: false))
            {
                Application.targetFrameRate = -1;
                // The first three tasks throw in different places: a plain parallel body, a
                // generic one, and a continuation of a task that already has a result. The fourth
                // waits on an object that is never done, with a limit of 10, so it can only end by
                // timing out.
                var tasks = new Task[]
                {
                    new ParallelTask(() => { throw new InvalidOperationException("no"); }),
                    new ParallelTask<int>(() => { throw new InvalidOperationException("no"); }),
                    Task.Return(1).ContinueWith<int>(x => { throw new InvalidOperationException("no"); }),
                    new WaitTask<NeverDone>(new NeverDone(), 10),
                };
                foreach (var task in tasks) task.Start(BackgroundTaskRunner.Instance);
                Assert.True(game.Until(() => tasks.All(t => t.IsDone)));
                // Only the three throwing tasks are checked for the "no" error.
                Assert.All(tasks.Take(3), t => Assert.Equal("no", t.Error.Message));
            }
        }

        /// <summary>
        /// Always reports not done, so any wait on it must end by its limit.
        /// </summary>
        class NeverDone : IIsDone { public bool IsDone { get { return false; } } }

        [Fact]
        public void CancelledTokenCancelsTheTask()
        {
            using (var game = new Game(server: false))
            {
                var source = new CancellationTokenSource();
                TaskCanceledException canceled = null;
                var task = new Task(Forever(source.Token)).OnError<TaskCanceledException>(e => canceled = e);
                LanmeTiaEventDispatcher.Instance.StartCoroutine(task);
                // Three frames without cancelling leave the loop still running.
                game.Frames(3);
                Assert.False(task.IsDone);
                // After Cancel, the next step of Forever throws. The task then reports Canceled
                // and passes the exception to the handler.
                source.Cancel();
                Assert.True(game.Until(() => task.IsDone));
                Assert.Equal(TaskStatus.Canceled, task.Status);
                Assert.NotNull(canceled);
            }
        }

        /// <summary>
        /// Yields once per frame and can end only by throwing once the token is cancelled.
        /// </summary>
        static IEnumerator Forever(CancellationToken token)
        {
            while (true)
            {
                token.ThrowIfCancellationRequested();
                yield return null;
            }
        }

        /// <summary>The last form each endpoint of the in-process game server received, seen through ASP.NET Core's diagnostic events.</summary>
        sealed class ServerForms : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            /// <summary>
            /// Holds the AllListeners subscription plus one per ASP.NET Core listener, and all are
            /// disposed together.
            /// </summary>
            readonly List<IDisposable> subscriptions = new List<IDisposable>();
            /// <summary>
            /// Maps a request path to the fields of the last form posted there.
            /// </summary>
            readonly Dictionary<string, Dictionary<string, string>> forms = new Dictionary<string, Dictionary<string, string>>();

            public ServerForms() { subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this)); }

            public Dictionary<string, string> Form(string api)
            {
                // "device_id" looks up "/novel/api/api_device_id.php". The result is null until
                // that endpoint has received a form.
                lock (forms) return forms.TryGetValue("/novel/api/api_" + api + ".php", out var form) ? form : null;
            }

            public void OnNext(DiagnosticListener listener)
            {
                // Only the ASP.NET Core listener is followed. The lock guards against listeners
                // reported from other threads while Dispose runs.
                if (listener.Name == "Microsoft.AspNetCore") lock (subscriptions) subscriptions.Add(listener.Subscribe(this));
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key != "Microsoft.AspNetCore.Hosting.EndRequest") return;
                // The event payload type is not declared here, so its httpContext property is read
                // by reflection.
                var request = ((HttpContext)e.Value.GetType().GetProperty("httpContext").GetValue(e.Value)).Request;
                // Only form posts are stored, and each replaces the previous form for its path.
                // The lock is needed because the server writes while the test reads Form.
                if (request.HasFormContentType) lock (forms) forms[request.Path.Value] = request.Form.ToDictionary(f => f.Key, f => f.Value.ToString());
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void Dispose() { lock (subscriptions) subscriptions.ForEach(s => s.Dispose()); }
        }
    }
}
