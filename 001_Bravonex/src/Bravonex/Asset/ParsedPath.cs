/*
 * Splits an asset path at its first colon into a location kind and the remainder, then hands it to
 * one of the factory callbacks the caller supplies. The prefixes remote, local, stream and
 * resource keep only the text after the colon. The prefixes http, https and file keep the whole
 * string as a URL. Any other prefix, or no colon at all, keeps the whole string with type other.
 */
using Bravonex.Lib.Asset;
using System;
using UnityEngine;

namespace Bravonex.Asset {
	public class ParsedPath {
		private string path;
		private LocateType type;

		public ParsedPath(string path) {
			if (path == null) { throw new Exception("No Path"); }
			// Only the first colon counts, so "remote:a:b" yields type remote and path "a:b".
			var index = path.IndexOf(":");
			if (index < 0) {
				this.path = path;
				this.type = LocateType.other;
			} else {
				var rest = path.Substring(index + 1, path.Length - index - 1);
				switch(path.Substring(0, index)) {
					case "remote":
						this.path = rest;
						this.type = LocateType.remote;
						break;
					case "local":
						this.path = rest;
						this.type = LocateType.local;
						break;
					case "stream":
						this.path = rest;
						this.type = LocateType.streaming;
						break;
					case "resource":
						this.path = rest;
						this.type = LocateType.resource;
						break;
					case "http":
					case "https":
						this.path = path;
						this.type = LocateType.remoteUrl;
						break;
					case "file":
						this.path = path;
						this.type = LocateType.localUrl;
						break;
					// A drive-letter path such as "C:/x" lands here, so it keeps the whole string
					// and is treated as type other.
					default:
						this.path = path;
						this.type = LocateType.other;
						break;
				}
			}
		}

		public string Path { get { return path; } }
		public LocateType Type { get { return type; } }

		/// <summary>
		/// Local and streaming paths are appended to Unity's data and streaming-assets folders, and
		/// resource paths first pass through Utility.CutExtname. For type other, the local callback
		/// is tried under the data folder first, and only a null result falls back to a remote
		/// location under remoteRoot. A null from the resource or local callback on the other
		/// branches is returned as is.
		/// </summary>
		public IAssetStorategy<TAsset> Create<TAsset>(
			string remoteRoot,
			Func<string, IAssetStorategy<TAsset>> resourceFactory,
			Func<string, IAssetStorategy<TAsset>> localFactory,
			Func<Location, IAssetStorategy<TAsset>> remoteFactory
		) where TAsset : class {
			switch(type) {
				case LocateType.resource: return resourceFactory(Utility.CutExtname(path));
				case LocateType.local: return localFactory(Application.dataPath + @"/" + path);
				case LocateType.streaming: return localFactory(Application.streamingAssetsPath + @"/" + path);
				case LocateType.remote: return remoteFactory(new RemoteLocation(remoteRoot, path));
				case LocateType.localUrl: return remoteFactory(new LocalFullLocation(path));
				case LocateType.remoteUrl: return remoteFactory(new RemoteFullLocation(path));
				case LocateType.other:
					IAssetStorategy<TAsset> asset = null;
					if ((asset = localFactory(Application.dataPath + @"/" + path)) != null) { return asset; }
					return remoteFactory(new RemoteLocation(remoteRoot, path));
			}
			throw new Exception("Invalid path type" + type);
		}
	}
}
