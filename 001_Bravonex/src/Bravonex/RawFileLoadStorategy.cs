/*
 * Loads a file's bytes without blocking the caller. The read runs through MainThreadQueue's
 * sub-thread, and the result is handed back on the main thread.
 */
using Bravonex.Lib.Thread;

namespace Bravonex
{
    namespace Helper
    {
        public class RawFileLoadStorategy : FileLoadStorategy
        {
            public RawFileLoadStorategy()
            {
            }

            public void Load(string path, System.Action<byte[]> callback)
            {
                MainThreadQueue.Instance.AddToSubThread(() =>
                {
                    var data = FileUtils.ReadAllBytes(path);
                    // The callback is posted back to the main thread, so it can use Unity objects,
                    // which must be touched only from that thread.
                    MainThreadQueue.Instance.AddToMainThread(() =>
                    {
                        callback.Call(data);
                    });
                });
            }
        }
    }
}
