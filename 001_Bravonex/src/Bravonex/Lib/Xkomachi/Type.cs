/*
 * Defines the runtime values the tokens produce: integers, booleans and nil, each readable as an
 * int and as a bool. ToXML tags a value with its kind, its value and the variable name, which is
 * how VarTable serializes entries.
 */
using System;
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi
{
	
	public class InvaludArgument : Exception
	{
		public InvaludArgument()
		{
		}
	}
	
	public class IntType : Object, IIntType, IBoolType
	{
		private int value;
		
		public IntType(int value)
		{
			this.value = value;
		}
		
		public IntType(XElement e)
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

		#region IIntType implementation
		public int ToInt ()
		{
			return value;
		}
		#endregion
		
		#region IBoolType implementation
		public bool ToBool ()
		{
			// Any nonzero integer counts as true, negatives included; for example, -3 gives true.
			return value != 0;
		}
		#endregion
		public XElement ToXML (string name)
		{
			return new XElement("int",
				new XAttribute("value", this.value),
				new XAttribute("name", name));
		}
	}
	
	public class BoolType : Object, IIntType, IBoolType
	{
		private bool value;
		
		public BoolType(bool value)
		{
			this.value = value;
		}
		
		public BoolType(XElement e)
		{
			var t = e.Attribute("value");
			if (t == null)
				throw new NoValueBool();
			
			bool result;
			if (Boolean.TryParse(t.Value, out result))
				value = result;
			else
				throw new InvalidFormatValueBool();
		}
		
		#region IIntType implementation
		public int ToInt ()
		{
			// true maps to 1 and false to 0, which is what lets Equal, Less and Plus accept
			// booleans.
			return value ? 1 : 0;
		}
		#endregion

		#region IBoolType implementation
		public bool ToBool ()
		{
			return value;
		}
		#endregion

		public XElement ToXML (string name)
		{
			// An XAttribute built from a bool writes "true" or "false", and Boolean.TryParse in
			// the XElement constructor reads that text back.
			return new XElement("bool",
				new XAttribute("value", this.value),
				new XAttribute("name", name));
		}
	}
	
	public class NilType : Object, IIntType, IBoolType
	{
		public NilType()
		{
		}

		#region IIntType implementation
		public int ToInt ()
		{
			return 0;
		}
		#endregion

		#region IBoolType implementation
		public bool ToBool ()
		{
			return false;
		}
		#endregion
		
		public XElement ToXML (string name)
		{
			// XContainer.Add ignores null content, so nil entries are dropped by VarTable.ToXML
			// and come back as missing names, which the indexer again reads as NilType.
			return null;
		}
	}
}
