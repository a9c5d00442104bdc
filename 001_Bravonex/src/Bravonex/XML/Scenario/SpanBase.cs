/*
 * Base for span-like word components built from an element inside a word. Style, position and
 * charset come from the element's attributes, falling back to the values passed in, and the child
 * nodes become word components that inherit the resolved values. The nested StepContent makes one
 * step per child, applies them forward in order and backward in reverse, and resolves the span's
 * names through the table before calling the subclass's SpanPlay.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using Bravonex.Helper;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class SpanBase {
		private NovelManager manager;
		private Bravonex.Class.ConstantValueTable table;
		private string						style;
		private string						position;
		private string						charset;
		private List<XWordComponent>		components;

		public abstract class StepContent {
			private SpanBase content;
			private List<ITextStepContent> steps;
			protected abstract IEnumerable<Helper.ActionBehaviour> SpanPlay( ITextContainer controller, Helper.WordParams param);

			/// <summary>
			/// Steps are created per StepContent, so each state gets its own child steps.
			/// </summary>
			public StepContent( SpanBase content, Record.State state) {
				this.content = content;
				this.steps	= content.components
							.Select( ( XWordComponent c) => c.CreateWordStep( state))
							.ToList()
							;
			}

			protected IEnumerable<ITextStepContent> Steps {
				get {
					return this.steps;
				}
			}

			public virtual bool ForwardWrapper() {
				foreach( var step in this.steps) {
					step.ForwardWrapper();
				}
				return true;
			}

			/// <summary>
			/// Children are undone last-applied first; both wrappers report true whatever the
			/// children return.
			/// </summary>
			public virtual bool BackwardWrapper() {
				foreach( var step in this.steps.Reverse<ITextStepContent>()) {
					step.BackwardWrapper();
				}
				return true;
			}

			public IEnumerable<Helper.ActionBehaviour> CreatePlay( ITextContainer controller, Helper.WordParams param) {
				// Parameters are looked up from this span's resolved names each time CreatePlay
				// runs.
				var w = new Helper.WordParams();
				w.style		= this.content.table.FindTextStyle( this.content.style);
				w.position	= this.content.table.FindTextPosition( this.content.position);
				w.charset	= this.content.table.FindCharStyle( this.content.charset);

				return SpanPlay( controller, w);
			}
		}

		public SpanBase( XElement e, string style, string position, string charset, NovelManager manager, Bravonex.Class.ConstantValueTable table) {
			this.style		= e.AttributeString( "style", style);
			this.position	= e.AttributeString( "position", position);
			this.charset	= e.AttributeString( "charset", charset);
			this.manager	= manager;
			this.table		= table;
			this.components	= Factory.CreateWordComponents( e.Nodes(), this.style, this.position, this.charset, manager, table)
							.ToList()
							;
		}

		protected NovelManager Manager {
			get {
				return this.manager;
			}
		}

		public virtual void Reserve( int nest) {
			foreach( var component in this.components) {
				component.Reserve( nest);
			}
		}

		/// <summary>
		/// Always false, so a caller that skips reservation on true never skips it for a span.
		/// </summary>
		public bool CullReserve() {
			return false;
		}

		public void Load( bool isForward, bool isPlaying) {
			foreach( var component in this.components) {
				component.Load( isForward, isPlaying);
			}
		}
	}
}
