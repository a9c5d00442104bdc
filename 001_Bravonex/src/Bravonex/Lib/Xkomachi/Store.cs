/*
 * Store evaluates its single child element and assigns the result under its required name
 * attribute in the local table, while Write assigns into the global table. Both return the stored
 * value, so an assignment can also serve as an operand.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Bravonex;

namespace Bravonex.Lib.Xkomachi
{
	public class NoNameStore : Exception
	{
		public NoNameStore()
		{
		}
	}
	
	public class Store : Token
	{
		protected XSystem system;
		protected string name;
		protected Token value;
		
		public Store(XElement e, XSystem system)
		{
			this.system = system;
			var attr = e.Attribute("name");
			if (attr == null)
				throw new NoNameStore();
			
			name = attr.Value;
			// Single throws unless the element has exactly one child element.
			value = Parser.Parse(e.Elements().Single(), system);
		}

		public virtual Object Eval ()
		{
			var res = value.Eval();
			system.LocalState[name] = res;
			return res;
		}
	}
	
	public class Write : Store
	{
		public Write(XElement e, XSystem system) : base(e, system)
		{
		}

		public override Object Eval ()
		{
			var res = value.Eval();
			system.GlobalState[name] = res;
			return res;
		}
	}
}
