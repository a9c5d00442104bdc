/*
 * Marks an indent point in scenario text: its step has no speaker or text, so a parent span's
 * joined text skips it. At play time it only calls SetIndent on the container and yields no
 * actions, and it reserves and loads nothing.
 */
using System.Linq;
using UnityEngine;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class Indent: XAssetContent, XWordComponent {
		public class StepContent: ITextStepContent {
			public StepContent() {
			}

			public string Speaker {
				get {
					return null;
				}
			}

			public string Text {
				get {
					return null;
				}
			}

			public bool ForwardWrapper() {
				return true;
			}

			public bool BackwardWrapper() {
				return true;
			}

			public System.Collections.Generic.IEnumerable<Helper.ActionBehaviour> CreatePlay( ITextContainer controller, Helper.WordParams param) {
				controller.SetIndent();
				return Enumerable.Empty<Helper.ActionBehaviour>();
			}
		}

		public ITextStepContent CreateWordStep( Record.State state) {
			return new StepContent();
		}

		public void Reserve( int nest) {
		}

		public bool CullReserve() {
			return true;
		}

		public void Load( bool isForward, bool isPlaying) {
		}
	}
}
