/*
 * Declares a graphic that exposes its AssetFactory.
 */
using Bravonex.Lib.Asset;

namespace ObjectModel
{
	public interface IGraphic
	{
		AssetFactory Factory { get; }
	}
}
