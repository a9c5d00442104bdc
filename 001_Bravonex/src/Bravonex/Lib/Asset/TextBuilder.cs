using System;
using System.IO;
using System.Text;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Lib.Thread;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// File bytes to text (UTF-8, or the encoding its byte order mark names). Create may run on the
	/// sub thread; the callback is handed to the main thread.
	/// </summary>
	public class TextBuilder : IAssetBuilder<string>
	{
		public long LoadSize(string asset)
		{
			return asset.Length * 2;
		}

		public void Create(byte[] data, Action<string> callback)
		{
			string text;
			using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
			{
				text = reader.ReadToEnd();
			}
			MainThreadQueue.Instance.AddToMainThread(() => callback.Call(text));
		}

		public void Destroy(string asset)
		{
		}
	}

	/// <summary>
	/// A TextAsset under Resources, as text.
	/// </summary>
	public class TextResourceBuilder : IResourceAssetBuilder<string>
	{
		public string Name(string path)
		{
			return "Text:" + path;
		}

		public bool IsOnLocal(string path)
		{
			return Resources.Load<TextAsset>(path) != null;
		}

		public void Create(string path, Action<string> callback)
		{
			callback.Call(Resources.Load<TextAsset>(path).text);
		}

		public void Destroy(string asset)
		{
		}
	}

	/// <summary>
	/// File bytes to a streaming XML reader over them.
	/// </summary>
	public class StreamXMLBuilder : IAssetBuilder<IStreamXML>
	{
		public long LoadSize(IStreamXML asset)
		{
			return asset.Size;
		}

		public void Create(byte[] data, Action<IStreamXML> callback)
		{
			var xml = new StreamXML(data);
			MainThreadQueue.Instance.AddToMainThread(() => callback.Call(xml));
		}

		public void Destroy(IStreamXML asset)
		{
		}
	}

	/// <summary>
	/// A TextAsset under Resources, as a streaming XML reader over its bytes.
	/// </summary>
	public class StreamXMLResourceBuilder : IResourceAssetBuilder<IStreamXML>
	{
		public string Name(string path)
		{
			return "StreamXML:" + path;
		}

		public bool IsOnLocal(string path)
		{
			return Resources.Load<TextAsset>(path) != null;
		}

		public void Create(string path, Action<IStreamXML> callback)
		{
			callback.Call(new StreamXML(Resources.Load<TextAsset>(path).bytes));
		}

		public void Destroy(IStreamXML asset)
		{
		}
	}
}
