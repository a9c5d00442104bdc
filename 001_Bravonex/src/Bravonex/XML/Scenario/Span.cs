/*
 * Groups child content into one span whose step joins the children's text and plays them in order.
 * The text is every non-null child Text concatenated in order, computed once when the step is
 * built. Playback runs each child's CreatePlay against the same controller and flattens their
 * actions into one sequence.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class Span: SpanBase, XAssetContent, XWordComponent {
		public class MyStepContent: SpanBase.StepContent, ITextStepContent {
			private string text;

			public MyStepContent( Span content, Record.State state): base( content, state) {
				// A span with no text-bearing child gives an empty text.
				this.text = Steps				.Select( ( Bravonex.Scenario.ITextStepContent c) => c.Text)
												.Where( ( string s) => s != null)
												.Aggregate( string.Empty, ( string a, string b) => a + b)
												;
			}

			public string Speaker {
				get {
					return null;
				}
			}

			public string Text {
				get {
					return this.text;
				}
			}

			protected override IEnumerable<Helper.ActionBehaviour> SpanPlay( ITextContainer controller, Helper.WordParams param) {
				// SelectMany is lazy, so each child's CreatePlay runs only when the returned
				// sequence is enumerated, and again on every enumeration.
				return Steps.SelectMany( ( ITextStepContent step) => step.CreatePlay( controller, param));
			}

			IEnumerable<Helper.ActionBehaviour> Bravonex.Scenario.ITextStepContent.CreatePlay( ITextContainer controller, Helper.WordParams param) {
				return CreatePlay( controller, param);
			}
		}

		public Span( XElement e, string style, string position, string charset, NovelManager manager, Bravonex.Class.ConstantValueTable table): base( e, style, position, charset, manager, table) {
		}

		public ITextStepContent CreateWordStep( Record.State state) {
			return new MyStepContent( this, state);
		}

		/// <summary>
		/// These explicit members forward to the inherited CullReserve and Load so callers holding
		/// an XAssetContent reach them.
		/// </summary>
		bool XAssetContent.CullReserve() {
			return this.CullReserve();
		}

		void XAssetContent.Load( bool isForward, bool isPlaying ) {
			this.Load( isForward, isPlaying);
		}
	}
}
