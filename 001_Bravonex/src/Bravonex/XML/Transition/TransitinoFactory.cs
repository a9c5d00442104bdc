/*
 * Builds transitions from XML elements by tag name: fade, universal and nnblur map to their
 * classes, and any other name throws NotSupportedException. CreateTransitions is lazy, so elements
 * are built, and unknown ones throw, only as the result is enumerated.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Bravonex.XML.Transition {
	internal static class TransitinoFactory {
		private static TransitionInterface Create( XElement e, NovelManager manager) {
			switch( e.Name.LocalName) {
			case "fade":
				return new CrossFade( e, manager);
			case "universal":
				return new Universal( e, manager);
			case "nnblur":
				return new NNBlur( e, manager);
			}
			
			throw new System.NotSupportedException( "Unknown transition:" + e.Name.LocalName);
		}

		private static Dictionary<string, int> count = new Dictionary<string, int>();

		public static IEnumerable<TransitionInterface> CreateTransitions( IEnumerable<XElement> list, NovelManager manager) {
			return list.Select( ( XElement e) => Create( e, manager))
				.Where( ( TransitionInterface t) => t != null);
		}
	}
}
