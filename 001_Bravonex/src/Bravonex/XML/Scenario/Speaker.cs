/*
 * Turns child content into a speaker name instead of body text. The step joins its children's
 * non-null Text values into Speaker and reports null Text, so a parent Span's joined text leaves
 * it out. At play time each child is played into the container's Speaker sub-container, and the
 * step itself adds no actions to the outer stream.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class Speaker: SpanBase, XAssetContent, XWordComponent {
		public class MyStepContent: SpanBase.StepContent, ITextStepContent {
			private string speaker;

			public MyStepContent( Speaker content, Record.State state): base( content, state) {
				// Aggregate throws if no child yields text.
				this.speaker = Steps			.Select( ( Bravonex.Scenario.ITextStepContent c) => c.Text)
												.Where( ( string s) => s != null)
												.Aggregate( ( string a, string b) => a + b)
												;
			}

			public string Speaker {
				get {
					return this.speaker;
				}
			}

			public string Text {
				get {
					return null;
				}
			}

			protected override IEnumerable<Helper.ActionBehaviour> SpanPlay( ITextContainer controller, Helper.WordParams param) {
				foreach( var step in this.Steps) {
					// CreatePlay is called for each child right away, but the sequence it returns
					// is neither enumerated nor passed on.
					step.CreatePlay( controller.Speaker, param);
				}
				return Enumerable.Empty<Helper.ActionBehaviour>();
			}

			IEnumerable<Helper.ActionBehaviour> Bravonex.Scenario.ITextStepContent.CreatePlay( ITextContainer controller, Helper.WordParams param) {
				return CreatePlay( controller, param);
			}
		}

		public Speaker( XElement e, string style, string position, string charset, NovelManager manager, Bravonex.Class.ConstantValueTable table): base( e, style, position, charset, manager, table) {
		}

		public ITextStepContent CreateWordStep( Record.State state) {
			return new MyStepContent( this, state);
		}

		/// <summary>
		/// Explicit members forward to the inherited CullReserve and Load for callers holding an
		/// XAssetContent.
		/// </summary>
		bool XAssetContent.CullReserve() {
			return this.CullReserve();
		}

		void XAssetContent.Load( bool isForward, bool isPlaying ) {
			this.Load( isForward, isPlaying);
		}
	}
}
