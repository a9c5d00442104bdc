/*
 * Base for transitions read from XML: it keeps the manager and the name attribute, and Reserve and
 * Load do nothing unless overridden.
 */
using System.Xml.Linq;
using Bravonex.Helper;

namespace Bravonex.XML.Transition {
	public class BaseTransition {
		protected NovelManager manager;
		private string		name;

		public BaseTransition( XElement e, NovelManager manager) {
			this.manager= manager;
			this.name	= e.AttributeStrictString( "name");
		}

		public string Name {
			get {
				return this.name;
			}
		}

		public virtual void Reserve() {
		}

		public virtual void Load() {
		}
	}
}
