/*
 * Declares asset reservation by nest level, culling of reservations, and loading by direction and
 * play state.
 */
namespace Bravonex.XML.Scenario
{
	public interface XAssetContent
	{
		void Reserve (int nest);
		bool CullReserve ();
		void Load (bool isForward, bool isPlaying);
	}
}
