/*
 * Evaluates the logical AND of the first two child elements, each parsed recursively through
 * Parser. Both sides are always evaluated before the check, and a non-boolean result from either
 * side throws InvaludArgument.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi {
	public class And : Token {
		private Token left, right;

		public And (XElement e, XSystem system) {
			var elements = e.Elements ().Take (2).ToArray ();
			left = Parser.Parse (elements [0], system);
			right = Parser.Parse (elements [1], system);
		}

		public Object Eval () {
			var l = left.Eval ();
			var r = right.Eval ();
			var bl = l as IBoolType;
			var br = r as IBoolType;

			if (bl != null && br != null) {
				var result = bl.ToBool () && br.ToBool ();
				return new BoolType (result);
			} else {
				throw new InvaludArgument ();
			}
		}
	}
}
