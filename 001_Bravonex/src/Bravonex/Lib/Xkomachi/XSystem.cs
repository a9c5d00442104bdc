/*
 * Bundles the global and local variable tables that Load, Read, Store and Write act on. It passes
 * itself to Parser so that parsed tokens keep this system, and only LocalState can be replaced
 * afterwards.
 */
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi
{
	public class XSystem
	{
		private VarTable globalState;
		private VarTable localState;
		
		public XSystem (VarTable globalState, VarTable localState)
		{
			this.globalState = globalState;
			this.localState = localState;
		}
		
		public Token Parse(XElement e) {
			return Parser.Parse(e, this);
		}

		public VarTable GlobalState {
			get {
				return globalState;
			}
		}

		public VarTable LocalState {
			get {
				return localState;
			}
			set {
				localState = value;
			}
		}
	}
}
