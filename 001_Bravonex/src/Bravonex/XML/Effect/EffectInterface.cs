/*
 * Declares an effect that evaluates against a layer to give a StepEval.
 */
using Bravonex.Record;
using Bravonex.XML.Scenario;

namespace Bravonex.XML.Effect
{
	public interface EffectInterface
	{
		StepEval Eval (Record.Layer layer);
	}
}
