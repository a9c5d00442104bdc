/*
 * Maps XML elements to preprocess steps by local name, "define" or "include". Any other name gives
 * null, and the sequence form drops those entries.
 */
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace Bravonex.XML.PreProcess
{
internal static class PreProcessParser
{
	public static IPreProcess Parse(XElement e)
	{
		switch (e.Name.LocalName) {
		case "define":
			return new Define(e);
		case "include":
			return new Include(e);
		default:
			return null;
		}
	}


	public static IEnumerable<IPreProcess> Parse(IEnumerable<XElement> elements)
	{
		// The query is lazy, so each enumeration builds new step objects.
		return elements.Select(e=>Parse(e)).Where(ipp=>ipp!=null);
	}
}

}
