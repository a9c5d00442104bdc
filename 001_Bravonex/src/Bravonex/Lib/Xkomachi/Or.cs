/*
 * Evaluates a logical OR node over the first two child elements and returns a BoolType.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Bravonex;

namespace Bravonex.Lib.Xkomachi
{
	public class Or : Token
	{
		private Token left;
		private Token right;
		
		public Or(XElement e, XSystem system)
		{
			var children = e.Elements().Take(2).ToArray();
			left = Parser.Parse(children[0], system);
			right = Parser.Parse(children[1], system);
		}
		
		public Object Eval ()
		{
			// Both operands are evaluated before they are combined, so side effects on the right,
			// such as a Store, still run when the left side is already true.
			var lv = left.Eval();
			var rv = right.Eval();
			
			IBoolType lvb = lv as IBoolType;
			IBoolType rvb = rv as IBoolType;
			if (lvb != null && rvb != null) {
				bool res = lvb.ToBool() || rvb.ToBool();
				return new BoolType(res);
			} 
			
			throw new InvaludArgument();
		}
	}
}
