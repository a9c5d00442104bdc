/*
 * Keeps named values in a dictionary that can be filled from an XElement, an XML string or UTF-16
 * bytes, and written back to those same forms. Reading an unknown name through the indexer yields
 * NilType, while at throws NoValueOnTable. Every write through the indexer reports the changed
 * name to the registered callbacks. Clone round-trips through ToXML and Load and keeps the same
 * callback delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text;

namespace Bravonex.Lib.Xkomachi
{
	public class NoValueOnTable : Exception
	{
		public NoValueOnTable()
		{
		}
	}
	
	public class VarTable
	{
		private Dictionary<string, Object> table;
		private Action<string> valueChangeCallback;
		
		
		
		public VarTable()
		{
			// 空の状態で作る
			table = new Dictionary<string, Object>();
		}
		
		public VarTable(XElement e)
		{
			Load(e);
		}
		
		public VarTable(string str)
		{
			var doc = XDocument.Parse(str);
			Load(doc.Root);
		}
		
		public VarTable(byte[] bytes)
		{
			// Encoding.Unicode is UTF-16 little-endian, which matches ToBytes, so bytes written by
			// ToBytes load back here.
			var xml = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
			var doc = XDocument.Parse(xml);
			Load(doc.Root);
		}
		
		// Load from XElement
		/*
		<VarTable>
			<...></...>
			<...></...>
		<VarTable>
		*/
		
		public void Load(XElement e)
		{
			// Load replaces the whole table. An element without a name attribute throws, and two
			// elements with the same name make ToDictionary throw ArgumentException.
			table = e.Elements().Select(elem => {
				var attr = elem.Attribute("name");
				if (attr == null)
					throw new Exception();
				
				var key = attr.Value;
				var value = Parser.Value(elem);
				return new {name = key, value = value};
			}).ToDictionary(pair => pair.name, pair => pair.value);
		}

		public VarTable Clone() {
			return new VarTable(this.ToXML()){valueChangeCallback = this.valueChangeCallback};
		}
		
		public Object this[string name] {
			get {
				Object ret;
				if (table.TryGetValue(name, out ret))
					return ret;
				
				return new NilType();
			}
			set {
				// The callbacks fire on every assignment, even when the new value equals the
				// stored one.
				table[name] = value;
				if (valueChangeCallback != null)
					valueChangeCallback(name);
			}
		}
		
		public Object at(string name)
		{
			Object ret;
			if (table.TryGetValue(name, out ret))
				return ret;
			
			throw new NoValueOnTable();
		}
		
		public void AddValueChangedCallback(Action<string> callback)
		{
			if (valueChangeCallback == null)
				valueChangeCallback = callback;
			else
				valueChangeCallback += callback;
		}
		
		public XElement ToXML() {
			var ret = new XElement(typeof(VarTable).Name);
			foreach (var kv in table)
				ret.Add(kv.Value.ToXML(kv.Key));
			return ret;
		}
		
		public override string ToString ()
		{
			// The declaration says utf-16 because StringWriter reports UTF-16 as its encoding, and
			// ToBytes encodes the text the same way.
			XDeclaration dec = new XDeclaration("1.0", "utf-16", "yes"); // XML宣言
            XDocument doc    = new XDocument();                          // 新規XML文書の作成
            doc.Declaration  = dec;                                      // XDocumentに宣言を登録
            doc.Add(ToXML());                                            // XMLを追加

            // 出力
            System.IO.StringWriter sw = new System.IO.StringWriter();
            doc.Save(sw, SaveOptions.DisableFormatting);
			return sw.ToString();
		}
		public byte[] ToBytes() {
			return Encoding.Unicode.GetBytes(this.ToString());
		}
	}
}
