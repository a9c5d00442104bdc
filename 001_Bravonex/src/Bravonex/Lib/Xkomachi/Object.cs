/*
 * Declares the base value interface, which serializes to an XElement under a given name.
 */
using System;
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi
{
	public interface Object
	{
		XElement ToXML (string name);
	}
}
