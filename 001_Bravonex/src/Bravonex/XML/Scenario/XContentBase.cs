/*
 * Holds what XML scenario content shares: the manager, the constant table and an optional debug
 * attribute. NotifyMe reports the assigned ContentId to the manager; ErrorMessage names the
 * concrete type and debug text, ending in a bare colon when debug is absent.
 */
using System.Xml.Linq;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario {
	public class XContentBase {
		protected NovelManager manager;
		protected Bravonex.Class.ConstantValueTable table;
		private string debug;

		public XContentBase( XElement e, NovelManager manager, Bravonex.Class.ConstantValueTable table) {
			this.manager	= manager;
			this.table		= table;
			this.debug		= e.AttributeString( "debug", string.Empty);
		}

		public void NotifyMe() {
			this.manager.ContentAwake( this.ContentId);
		}

		public int ContentId {
			get;
			set;
		}

		public virtual bool CullReserve() {
			return false;
		}

		public virtual string ErrorMessage() {
			return "Error occured on " + GetType().Name + ":" + this.debug;
		}

		public virtual void Load( bool isForward, bool isPlaying) {
		}
	}
}
