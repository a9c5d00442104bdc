/*
 * Chooses a loading strategy for plain text the same way as the stream XML creator does. Resource
 * paths go through a TextResourceBuilder, and one TextBuilder is shared by the local and download
 * strategies. A null from Resource or Local means the asset was not found at that place.
 */
using Bravonex.Lib.Asset;

namespace Bravonex.Asset {
	public class CreateText {
		public static IAssetStorategy<string> New(string remoteRoot, string path) {
            var factory = new TextBuilder();
			var parsedPath = new ParsedPath(path);
			return parsedPath.Create<string>(
				remoteRoot,
				p => Resource(p),
				p => Local(p, factory),
				loc => Remote(loc, factory)
			);
		}

		static IAssetStorategy<string> Resource(string path) {
			var b = new TextResourceBuilder();
			if (b.IsOnLocal(path)) { return new ResourceAsset<string>(b, path); }
			return null;
		}

		static IAssetStorategy<string> Local(string path, IAssetBuilder<string> factory) {
			var asset = new LocalAsset<string>(factory, path);
			if (asset.IsOnLocal) { return asset; }
			return null;
		}

		static IAssetStorategy<string> Remote(Location loc, IAssetBuilder<string> factory) {
			return new DownloadAsset<string>(factory, loc);
		}
	}
}
