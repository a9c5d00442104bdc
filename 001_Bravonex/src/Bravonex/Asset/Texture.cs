/*
 * Creates Texture2D loading strategies from a path string in two variants that differ only in
 * their builder and in resource support. CreateTexture loads resource paths through a generic
 * resource builder. CreateWebPTexture supplies a resource callback that returns null. Each variant
 * shares one builder between its local and download strategies.
 */
using Bravonex.Lib.Asset;
using UnityEngine;

namespace Bravonex.Asset {
    public class CreateTexture {
        public static IAssetStorategy<Texture2D> New(string remoteRoot, string path) {
            var factory = new Texture2DBuilder();
            var parsedPath = new ParsedPath(path);
            return parsedPath.Create<Texture2D>(
                remoteRoot,
                p => Resource(p),
                p => Local(p, factory),
                loc => Remote(loc, factory)
            );
        }

        static IAssetStorategy<Texture2D> Resource(string path) {
            var b = new GenericResourceBuilder<Texture2D>();
            if (b.IsOnLocal(path)) { return new ResourceAsset<Texture2D>(b, path); }
            return null;
        }

        static IAssetStorategy<Texture2D> Local(string path, IAssetBuilder<Texture2D> factory) {
            var asset = new LocalAsset<Texture2D>(factory, path);
            if (asset.IsOnLocal) { return asset; }
            return null;
        }

        static IAssetStorategy<Texture2D> Remote(Location loc, IAssetBuilder<Texture2D> factory) {
            return new DownloadAsset<Texture2D>(factory, loc);
        }
    }

    public class CreateWebPTexture {
        public static IAssetStorategy<Texture2D> New(string remoteRoot, string path) {
            var factory = new WebPTextureBuilder();
            var parsedPath = new ParsedPath(path);
            // Because the resource callback returns null, a "resource:" path makes New return null
            // instead of throwing. Other paths still try the data folder before downloading.
            return parsedPath.Create<Texture2D>(
                remoteRoot,
                p => null,
                p => Local(p, factory),
                loc => Remote(loc, factory)
            );
        }

        static IAssetStorategy<Texture2D> Local(string path, IAssetBuilder<Texture2D> factory) {
            var asset = new LocalAsset<Texture2D>(factory, path);
            if (asset.IsOnLocal) { return asset; }
            return null;
        }

        static IAssetStorategy<Texture2D> Remote(Location loc, IAssetBuilder<Texture2D> factory) {
            return new DownloadAsset<Texture2D>(factory, loc);
        }
    }
}
