/*
 * Boolean literal token: its value attribute is parsed once at construction, and Eval returns a
 * new BoolType each time.
 */
using System;
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi {
	public class NoValueBool : Exception {public NoValueBool() : base () {}}
	public class InvalidFormatValueBool : Exception {public InvalidFormatValueBool() : base () {}}
	public class Bool : Token {
		private bool value;

		public Bool (XElement e) {
			var attribute = e.Attribute ("value");
			if (attribute == null) {
				throw new NoValueBool ();
			}

			bool result;
			// TryParse accepts "true" or "false" in any letter case, with surrounding whitespace;
			// anything else throws InvalidFormatValueBool.
			if (Boolean.TryParse (attribute.Value, out result)) {
				value = result;
			} else {
				throw new InvalidFormatValueBool ();
			}
		}

		public Object Eval () {
			return new BoolType (value);
		}
	}
}
