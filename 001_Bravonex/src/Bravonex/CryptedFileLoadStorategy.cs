/*
 * Reads the file's bytes on a worker thread through MainThreadQueue and passes them unchanged to
 * the callback back on the main thread.
 */
using UnityEngine;

namespace Bravonex
{
	namespace Helper
	{
		public class CryptedFileLoadStorategy : FileLoadStorategy
		{
			public CryptedFileLoadStorategy()
			{
			}

			public void Load(string path, System.Action<byte[]> callback)
			{
				Bravonex.Lib.Thread.MainThreadQueue.Instance.AddToSubThread(() =>
				{
					var data = FileUtils.ReadAllBytes(path);
					Bravonex.Lib.Thread.MainThreadQueue.Instance.AddToMainThread(() =>
					{
						callback.Call(data);
					});
				});
			}
		}
	}
}
