/*
 * Extends ITextStepContent with a link point, a lock flag, a backlog item and a play factory.
 */
using Bravonex.Helper;

namespace Bravonex.Scenario
{
	public interface IStepContent : ITextStepContent
	{
		Bravonex.Record.Point LinkTo { get; }
		bool Locked { get; }
		BacklogManager.MyItem BacklogItem { get; }
		ActionBehaviour CreatePlay ();
	}
}
