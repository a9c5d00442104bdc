/*
 * Shared base for plain text: subclasses supply only the display text, and the step splits it into
 * pieces by the style's separating mode and streams them as one text message. Content hooks do
 * nothing, and CullReserve returns true unless overridden.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public abstract class TextBase: XAssetContent, XWordComponent {
		protected NovelManager manager;

		public abstract class StepContent: ITextStepContent {
			private TextBase content;
			public abstract string Text{ get; }

			public StepContent( TextBase content) {
				this.content = content;
			}

			public string Speaker {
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

			public IEnumerable<Helper.ActionBehaviour> CreatePlay( ITextContainer controller, Helper.WordParams param) {
				IEnumerable<string> text = null;
				switch( param.style.Separating) {
				case Bravonex.Class.StyleTable.Separating.none:
					// Each character is its own piece: "ab" gives "a" and "b".
					text = this.Text.Select( ( char c) => string.Empty + c);
					break;
				case Bravonex.Class.StyleTable.Separating.use:
					// Splitting on spaces drops them: "a b" gives "a" and "b".
					text = this.Text.Split( new char[]{ ' '});
					break;
				case Bravonex.Class.StyleTable.Separating.space:
					{
						// A control character is put on each side of every space and then split
						// on, so spaces survive as pieces: "a b" gives "a", " " and "b". Text that
						// already holds this character is split there too.
						var SP = '\u001A';
						string t = this.Text.Replace( " ", string.Concat( SP.ToString(), " ", SP.ToString()));
						text = t.Split( SP);
						break;
					}
				}

				var message = new ObjectModel.TextMessage( text, param, this.content.manager.MessageDuration);
				return controller.Stream( message);
			}
		}

		public TextBase( NovelManager manager) {
			this.manager = manager;
		}

		public abstract ITextStepContent CreateWordStep( Record.State state);

		public virtual void Reserve( int nest) {
		}

		public virtual bool CullReserve() {
			return true;
		}

		public void Load( bool isForward, bool isPlaying) {
		}
	}
}
