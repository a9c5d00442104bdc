using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// A path under the remote root; the download is kept in the local cache under a folder named
	/// after the root, with the path's own file name (bundled clips are named after it).
	/// </summary>
	public class RemoteLocation : Location
	{
		string url;
		string localPath;

		public RemoteLocation(string remoteRoot, string path)
		{
			url = remoteRoot.TrimEnd('/') + "/" + path.TrimStart('/');
			localPath = CachePath(remoteRoot, path);
		}

		public string SourceURL { get { return url; } }
		public string LocalPath { get { return localPath; } }

		/// <summary>
		/// temporaryCachePath/(md5 of the root)/path
		/// </summary>
		internal static string CachePath(string root, string path)
		{
			using (var md5 = MD5.Create())
			{
				var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(root));
				var dir = string.Concat(hash.Select(b => b.ToString("x2")).ToArray());
				return Application.temporaryCachePath + "/" + dir + "/" + path.TrimStart('/');
			}
		}
	}

	/// <summary>
	/// A full http(s) URL, cached like a remote path whose root is the URL's folder.
	/// </summary>
	public class RemoteFullLocation : Location
	{
		string url;
		string localPath;

		public RemoteFullLocation(string url)
		{
			this.url = url;
			var uri = new Uri(url);
			var name = System.IO.Path.GetFileName(uri.AbsolutePath);
			localPath = RemoteLocation.CachePath(url.Substring(0, url.Length - name.Length), name);
		}

		public string SourceURL { get { return url; } }
		public string LocalPath { get { return localPath; } }
	}

	/// <summary>
	/// A file:// URL: the file itself is the local copy, so nothing is downloaded.
	/// </summary>
	public class LocalFullLocation : Location
	{
		string url;

		public LocalFullLocation(string url)
		{
			this.url = url;
		}

		public string SourceURL { get { return url; } }
		public string LocalPath { get { return new Uri(url).LocalPath; } }
	}
}
