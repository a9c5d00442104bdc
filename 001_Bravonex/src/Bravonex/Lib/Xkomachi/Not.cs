/*
 * Negates the truth value of the first child element's result and returns a BoolType, so IntType 0
 * and NilType both become true.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Bravonex;

namespace Bravonex.Lib.Xkomachi
{
	public class Not : Token
	{
		private Token value;
		
		public Not(XElement e, XSystem system)
		{
			// First throws InvalidOperationException when the element has no child elements.
			value = Parser.Parse(e.Elements().First(), system);
		}
		
		public Object Eval ()
		{
			var res = value.Eval();
			IBoolType resBool = res as IBoolType;
			if (resBool != null) {
				bool b = !resBool.ToBool();
				return new BoolType(b);
			}
			
			throw new InvaludArgument();
		}
	}
}
