/*
 * Declares a location as a source URL paired with a local path.
 */
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	public interface Location
	{
		string SourceURL { get; }
		string LocalPath { get; }
	}
}
