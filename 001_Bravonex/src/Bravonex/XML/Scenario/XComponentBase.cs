/*
 * Base for XML components whose word step is the step CreateStep builds, so subclasses implement
 * only CreateStep.
 */
using System.Xml.Linq;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public abstract class XComponentBase: XContentBase {
		public XComponentBase( XElement e, NovelManager manager, Bravonex.Class.ConstantValueTable table): base( e, manager, table) {
		}

		public ITextStepContent CreateWordStep( Record.State state) {
			return CreateStep( state);
		}

		public abstract IStepContent CreateStep( Record.State state);
	}
}
