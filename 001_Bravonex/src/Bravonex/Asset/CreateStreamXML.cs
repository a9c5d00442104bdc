/*
 * Builds a loading strategy for stream XML from a path string, where ParsedPath picks one of three
 * callbacks based on the path's prefix. Resource and Local return null when their IsOnLocal check
 * fails. Remote always wraps the location in a DownloadAsset, which shares one StreamXMLBuilder
 * with the local strategy.
 */
using Bravonex.Lib.Asset;

namespace Bravonex.Asset {
	public class CreateStreamXML {
		public static IAssetStorategy<IStreamXML> New(string remoteRoot, string path) {
            var factory = new StreamXMLBuilder();
			var parsedPath = new ParsedPath(path);
			return parsedPath.Create<IStreamXML>(
				remoteRoot,
				p => Resource(p),
				p => Local(p, factory),
				loc => Remote(loc, factory)
			);
		}

		static IAssetStorategy<IStreamXML> Resource(string path) {
			var b = new StreamXMLResourceBuilder();
			if (b.IsOnLocal(path)) { return new ResourceAsset<IStreamXML>(b, path); }
			return null;
		}

		static IAssetStorategy<IStreamXML> Local(string path, IAssetBuilder<IStreamXML> factory) {
			var asset = new LocalAsset<IStreamXML>(factory, path);
			if (asset.IsOnLocal) { return asset; }
			return null;
		}

		static IAssetStorategy<IStreamXML> Remote(Location loc, IAssetBuilder<IStreamXML> factory) {
			return new DownloadAsset<IStreamXML>(factory, loc);
		}
	}
}
