/*
 * Picks how an audio clip is loaded from a content path by handing ParsedPath.Create three
 * callbacks: one for built-in resources, one for a bundle already on the device, and one for a
 * download under remoteRoot. The first two return null when the clip is not present locally.
 */
using System;
using Bravonex.Lib.Asset;
using UnityEngine;

namespace Bravonex.Asset
{
    public class CreateAudio
    {
        public static IAssetStorategy<AudioClip> New(string remoteRoot, string path)
        {
            ParsedPath parsed = new ParsedPath(path);
            return parsed.Create<AudioClip> (
                remoteRoot,
                (p) => Resource(p),
                (p) => Local(p),
                (loc) => Remote(loc)
                );
        }


        private static IAssetStorategy<AudioClip> Resource(string path)
        {
            GenericResourceBuilder<AudioClip> builder = new GenericResourceBuilder<AudioClip>();
            if (builder.IsOnLocal(path))
            {
                return new ResourceAsset<AudioClip>(builder, path);
            }
            // Null tells the caller that no built-in resource exists at this path.
            return null;
        }

        private static IAssetStorategy<AudioClip> Local(String path)
        {
            // The clip's name inside the bundle is the file name without its extension, so
            // "sound/bgm.bundle" gives "bgm".
            string name = System.IO.Path.GetFileNameWithoutExtension(path);
            LocalAsset<AudioClip> local = new LocalAsset<AudioClip>(new BundledAudioClipBuilder(name), path);
            if (local.IsOnLocal)
            {
                return local;
            }
            return null;
        }

        private static IAssetStorategy<AudioClip> Remote(Location loc)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(loc.LocalPath);
            // The clip name comes from the location's local path, the same way as for bundles
            // already on the device.
            return new DownloadAsset<AudioClip>(new BundledAudioClipBuilder(name), loc);
        }
    }
}
