/*
 * Evaluates a two-operand equality node built from the first two child elements of its XML element
 * and returns a BoolType, trying the integer comparison before the boolean one.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Bravonex;

namespace Bravonex.Lib.Xkomachi
{
	public class Equal : Token
	{
		private Token left;
		private Token right;
		
		public Equal(XElement e, XSystem system)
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
			// Every value type shown here implements IIntType, so this branch decides for them;
			// for example, IntType(1) against BoolType(true) compares 1 == 1 and gives true.
			if (lvi != null && rvi != null) {
				bool res = lvi.ToInt() == rvi.ToInt();
				return new BoolType(res);
			}
				
			IBoolType lvb = lv as IBoolType;
			IBoolType rvb = rv as IBoolType;
			if (lvb != null && rvb != null) {
				bool res = lvb.ToBool() == rvb.ToBool();
				return new BoolType(res);
			}
			
			throw new InvaludArgument();
		}
	}
}
