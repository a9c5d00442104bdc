/*
 * Text taken from the manager's replacement lookup for the key attribute. The lookup runs once per
 * step, when the step is created, and the result is split and streamed like ordinary text.
 */
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class Replace: TextBase {
		private string key;

		public class MyStepContent: StepContent {
			private string str;

			public MyStepContent( Replace rep): base( rep) {
				this.str = rep.manager.GetReplce( rep.key);
			}

			public override string Text {
				get {
					return str;
				}
			}
		}

		public Replace( XElement e, NovelManager manager): base( manager) {
			this.key = e.AttributeNNStrictString( "key");
		}

		public override ITextStepContent CreateWordStep( Record.State state) {
			return new MyStepContent( this);
		}
	}
}
