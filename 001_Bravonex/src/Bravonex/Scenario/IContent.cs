/*
 * Wraps a parsed XContent as a scenario item that has an id and a step. OnAwake returns an
 * ActionBehaviour, and the step, forward and backward hooks sit beside an error message. The
 * generic IContent<Type> narrows the content to one XContent subtype.
 */
using Bravonex.Helper;
using Bravonex.XML.Scenario;

namespace Bravonex.Scenario
{
	public interface IContent
	{
		int ContentId { get; }
		XContent Content { get; }
		IStepContent Step { get; }

		ActionBehaviour OnAwake ();

		void OnStep (Bravonex.Record.State state);
		void OnForward ();
		void OnBackward ();

		string ErrorMessage ();
	}

	public interface IContent<Type> : IContent
	where Type : XContent
	{
		Type XContent { get; }
	}
}
