/*
 * A step with no content of its own: Forward and Backward always succeed, CreatePlay returns null,
 * and the text-step wrappers defer to the inherited versions.
 */
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class EmptyStep: StepContentBase, ITextStepContent, IStepContent {
		public EmptyStep() {
		}

		public override bool Forward() {
			return true;
		}

		public override bool Backward() {
			return true;
		}

		public override Helper.ActionBehaviour CreatePlay() {
			return null;
		}

		bool ITextStepContent.ForwardWrapper() {
			return this.ForwardWrapper();
		}

		bool ITextStepContent.BackwardWrapper() {
			return this.BackwardWrapper();
		}
	}
}
