/*
 * Builds one effect from a list of XML elements by local name. Comments and unknown names map to
 * null, with a warning for unknown names. Single then requires exactly one non-null effect and
 * throws on zero or several.
 */
using Bravonex.Helper;
using Bravonex.Layers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Bravonex.XML.Effect
{
	static class EffectFactory
	{
		static EffectInterface Create(XElement e, NovelManager manager)
		{
			switch (e.Name.LocalName) {
				case "#comment":
					return null;

				case "quake":
					return new Quake(e, manager);

				default:
					Debug.LogWarning("Unknown action:" + e.Name.LocalName);
					return null;
			}
		}

		public static EffectInterface Create(IEnumerable<XElement> list, NovelManager manager)
		{
			return list.Select(delegate(XElement e) { return Create(e, manager); }).Single(delegate(EffectInterface ef) { return ef != null; });
		}
	}
}
