/*
 * Declares an identified asset instance that can update its recently-used marker.
 */
namespace Bravonex.Lib.Asset
{
	public interface IAssetInstance
	{
		string Id { get; }
		void UpdateRecentlyUsedAt ();
	}
}
