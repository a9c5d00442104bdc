/*
 * Load evaluates to the value stored under its required name attribute in the system's local
 * table. Read does the same against the global table.
 */
using System;
using System.Xml.Linq;
using Bravonex;

namespace Bravonex.Lib.Xkomachi
{
	public class NoNameLoad : Exception
	{
		public NoNameLoad()
		{
		}
	}
	
	public class Load : Token
	{
		protected XSystem system;
		protected string name;
		
		public Load(XElement e, XSystem system)
		{
			this.system = system;
			var attr = e.Attribute("name");
			if (attr == null)
				throw new NoNameLoad();
			
			name = attr.Value;
		}
		
		public virtual Object Eval ()
		{
			// A name that is not in the table yields a new NilType through the VarTable indexer
			// instead of throwing.
			return system.LocalState[name];
		}
	}
	
	public class Read : Load
	{
		public Read(XElement e, XSystem system) : base(e, system)
		{
		}

		public override Object Eval ()
		{
			return system.GlobalState[name];
		}
	}
}
