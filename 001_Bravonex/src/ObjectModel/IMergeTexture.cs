/*
 * Declares a provider of an IAssetStorategy for merge methods.
 */
using Bravonex.Lib.Asset;
namespace ObjectModel
{
	public interface IMergeTexture
	{
		IAssetStorategy<Bravonex.Lib.Asset.MergedTexture.IMergeMethod> MergeStorategy ();
	}
}
