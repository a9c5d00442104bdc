/*
 * Records one window's name and style, reads both from the attributes of a Window element, writes
 * them back the same way, and copies them in Clone.
 */
using System.Xml.Linq;
using Bravonex.Helper;

namespace Bravonex.Record
{
	public class Window
	{
		private string name;
		private string style;

		public Window(string name)
		{
			this.name = name;
		}

		public Window(XElement e)
		{
			this.name = e.AttributeNNString("name");
			this.style = e.AttributeNNString("style");
		}

		/// <summary>
		/// A window built from a name alone has a null style until Style is set, and XAttribute
		/// does not accept a null value.
		/// </summary>
		public XElement Write()
		{
			return new XElement(typeof(Window).Name,
				new XAttribute("name", this.name),
				new XAttribute("style", this.style));
		}

		public Window Clone()
		{
			return new Window(this.name) { Style = this.style };
		}

		public string Name { get { return this.name; } }
		public string Style { get { return this.style; } set { this.style = value; } }
	}
}
