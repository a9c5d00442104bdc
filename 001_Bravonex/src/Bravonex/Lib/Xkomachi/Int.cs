/*
 * Reads an integer literal from the node's required value attribute and evaluates it to a new
 * IntType. A missing attribute throws NoValueInt, and text that fails to parse throws
 * InvalidFormatValueInt.
 */
using System;
using System.Xml.Linq;
using Bravonex;

namespace Bravonex.Lib.Xkomachi
{
	public class NoValueInt : Exception
	{
		public NoValueInt()
		{
		}
	}
	
	public class InvalidFormatValueInt : Exception
	{
		public InvalidFormatValueInt()
		{
		}
	}
	
	public class Int : Token
	{
		private int value;
		
		public Int(XElement e)
		{
			var t = e.Attribute("value");
			if (t == null)
				throw new NoValueInt();
			
			int result;
			if (Int32.TryParse(t.Value, out result))
				value = result;
			else
				throw new InvalidFormatValueInt();
		}
		
		public Object Eval ()
		{
			return new IntType(value);
		}
	}
}
