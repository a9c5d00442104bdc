/*
 * Enumerates seven kinds of asset location, such as remote, local, streaming and resource.
 */
namespace Bravonex.Asset
{
		public enum LocateType
		{
			remote,
			local,
			streaming,
			resource,
			localUrl,
			remoteUrl,
			other,
		}
}
