/*
 * Declares a text step with text and speaker strings that produces ActionBehaviour plays for a
 * container and word parameters, plus forward and backward hooks that return a bool.
 */
using Bravonex.Helper;
using System.Collections.Generic;

namespace Bravonex.Scenario
{
	public interface ITextStepContent
	{
		string Text { get; }
		string Speaker { get; }

		IEnumerable<ActionBehaviour> CreatePlay(ITextContainer controller, WordParams param);
		bool ForwardWrapper ();
		bool BackwardWrapper ();
	}
}
