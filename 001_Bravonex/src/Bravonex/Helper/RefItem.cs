/*
 * Declares an item with a settable reference count and an OnFree hook.
 */
namespace Bravonex.Helper
{
	public interface RefItem
	{
		int RefCount { get; set; }
		void OnFree();
	}
}
