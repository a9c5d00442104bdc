/*
 * Evaluates a strict less-than node over the first two child elements by comparing their integer
 * forms, and returns a BoolType.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Bravonex;

namespace Bravonex.Lib.Xkomachi
{
	public class Less : Token
	{
		private Token left;
		private Token right;
		
		public Less(XElement e, XSystem system)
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
				// BoolType converts to 1 or 0 and NilType to 0, so false < true yields true.
				bool res = lvi.ToInt() < rvi.ToInt();
				return new BoolType(res);
			} 
			
			throw new InvaludArgument();
		}
	}
}
