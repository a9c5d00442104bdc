/*
 * Keeps a raw XML text node and gives each step a copy reformatted for display.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class Text: TextBase {
		public class MyStepContent: StepContent {
			private string text;

			public MyStepContent( Text _text): base( _text) {
				// A period ending a line becomes a period, a space, a backslash and n, and the
				// newline is consumed, so the indentation after it survives: "Hi.\n  Yo\n  ok"
				// ends as "Hi. \n  Yook".
				this.text = Regex.Replace( _text.text, @"\.\n", ". \\n");
				// Strips each newline together with the whitespace that follows it.
				this.text = Regex.Replace( this.text, @"\n\s*", string.Empty);	//さらに、TABや改行など余計な文字を取り除く
			}

			public override string Text {
				get {
					return this.text;
				}
			}
		}
		private string text;

		public Text( XText text, NovelManager manager): base( manager) {
			this.text	= text.Value;
		}

		public override ITextStepContent CreateWordStep( Record.State state) {
			return new MyStepContent( this);
		}
	}
}
