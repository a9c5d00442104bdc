/*
 * Declares a keyed cache with lookup, clearing and a settable size limit.
 */
namespace LanmeTia.Caching
{
	public interface ICache<TKey,T>
	{
		T Get (TKey tag);
		void Clear ();
		ulong CacheLimit {set;get;}
	}
}
