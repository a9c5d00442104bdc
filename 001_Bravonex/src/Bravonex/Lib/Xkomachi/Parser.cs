/*
 * Turns an Xkomachi XML element into its token by tag name, matching only the local name so XML
 * namespaces are ignored. Token constructors call Parse on their children, so a whole tree is
 * built by recursion from the root. Value instead builds plain int or bool values.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Bravonex.Lib.Xkomachi {
	static class Parser {
		static Dictionary<string, int> args;
		static Dictionary<string, int> ops;

		public static Token Parse (XElement e, XSystem system) {
			switch (e.Name.LocalName) {
			case "store":
				return new Store (e, system);
			case "load":
				return new Load (e, system);

			case "write":
				return new Write (e, system);
			case "read":
				return new Read (e, system);

			case "and":
				return new And (e, system);
			case "or":
				return new Or (e, system);

			case "not":
				return new Not (e, system);

			case "equal":
				return new Equal (e, system);
			case "less":
				return new Less (e, system);

			case "plus":
				return new Plus (e, system);

			// values
			case "int":
				return new Int (e);
			case "bool":
				return new Bool (e);

			default:
				// Any unknown tag aborts parsing of the whole tree, and the message names the tag.
				throw new Exception ("Undefined Xkomachi tag:" + e.Name.LocalName);
			}
		}

		public static Object Value (XElement e) {
			switch (e.Name.LocalName) {
			case "int":
				return new IntType (e);
			case "bool":
				return new BoolType (e);
			default:
				throw new Exception ();
			}
		}
	}
}
