/*
 * Declares one cached asset: its identity, whether it is local, its load and use flags, and its
 * byte size. It also holds two int usage markers and Parents and Children maps keyed by string.
 * Callers can start a download, register success or error callbacks, and tear the asset down with
 * either DestroyIfNoReference or DestroyForce.
 */
using System;
using System.Collections.Generic;

namespace Bravonex.Lib.Asset
{
	public interface IAssetContainer
	{
		string Id { get; }
		bool IsOnLocal { get; }

		bool IsLoaded { get; }
		bool IsLoading { get; }
		bool IsInUse { get; }

		long LoadSize { get; }

		int RecentlyUsedAt { get; }
		int FirstLoadingAt { get; }

		Dictionary<string, IAssetContainer> Parents { get; }
		Dictionary<string, IAssetContainer> Children { get; }

		void Download (bool beforeLoading);
		void AddDownloadCallback (Action callback);
		void AddErrorOnDownloadingCallback (Action callback);
		void DestroyIfNoReference ();
		void DestroyForce ();
	}
}
