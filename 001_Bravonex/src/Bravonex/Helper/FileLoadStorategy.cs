/*
 * Declares a loader that hands the bytes for a path to a callback.
 */
using System;

namespace Bravonex.Helper
{
	public interface FileLoadStorategy
	{
		void Load (string path, Action<byte[]> callback);
	}
}
