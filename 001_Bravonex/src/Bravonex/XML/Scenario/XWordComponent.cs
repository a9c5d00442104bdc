/*
 * Declares an asset-bearing tag that creates a text step for a given State.
 */
using Bravonex.Scenario;
using Bravonex.Helper;
using Bravonex.Lib.Xkomachi;
using Bravonex.Record;
using Bravonex.Class;

namespace Bravonex.XML.Scenario
{
	public interface XWordComponent : XAssetContent
	{
		ITextStepContent CreateWordStep (Bravonex.Record.State state);
	}
}
