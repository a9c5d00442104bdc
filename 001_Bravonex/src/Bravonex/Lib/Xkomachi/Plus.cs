/*
 * Adds the integer forms of the results of the first two child elements and returns a new IntType.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Bravonex;

namespace Bravonex.Lib.Xkomachi
{
	public class Plus : Token
	{
		private Token left;
		private Token right;
		
		public Plus(XElement e, XSystem system)
		{
			var children = e.Elements().Take(2).ToArray();
			left = Parser.Parse(children[0], system);
			right = Parser.Parse(children[1], system);
		}
		
		public Object Eval ()
		{
			var lv = left.Eval();
			var rv = right.Eval();
			
			IIntType lvi = lv as IIntType;
			IIntType rvi = rv as IIntType;
			if (lvi != null && rvi != null) {
				// Booleans count as 1 or 0 and nil as 0, so BoolType(true) plus IntType(4) gives
				// IntType(5).
				int res = lvi.ToInt() + rvi.ToInt();
				return new IntType(res);
			}
			
			throw new InvaludArgument();
		}
	}
}
