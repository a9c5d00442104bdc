/*
 * Bundles the text, position and character styles from StyleTable for one word.
 */
using static Bravonex.Class.StyleTable;
namespace Bravonex.Helper
{
	public struct WordParams
	{
		public TextStyle style;
		public TextPosition position;
		public CharacterStyle charset;
	}
}
