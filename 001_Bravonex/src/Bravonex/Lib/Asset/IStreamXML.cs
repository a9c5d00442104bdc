/*
 * Declares a sequence of XElement nodes that also reports a size.
 */
using Bravonex.Helper;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Bravonex.Lib.Asset
{
	public interface IStreamXML : IEnumerable<XElement>
	{
		long Size { get; }
	}
}
