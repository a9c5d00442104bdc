using Bravonex.Helper;
using Bravonex.Lib.RenderedFont;
using Bravonex.Lib.Xkomachi;
using Bravonex.Record;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario
{
	/// <summary>
	/// ContentId is settable here but only readable on IContent.
	/// </summary>
	public interface XContent : XAssetContent
	{
		Bravonex.Scenario.IContent CreateContent ();
		Bravonex.Scenario.IStepContent CreateStep (State state);
		void NotifyMe ();
		int ContentId { get; set; }
		string ErrorMessage ();
	}

	/// <summary>A tag that can stand both as script content and inside a word.</summary>
	public interface XComponent : XContent, XWordComponent { }
}
