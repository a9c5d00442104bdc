/*
 * Pairs a character with its glyph info; only this assembly sets either.
 */
using UnityEngine;

namespace Bravonex.Lib.RenderedFont
{
	public struct CharAndInfo
	{
		internal CharacterInfo _info;

		public char ch { get; internal set; }
		public CharacterInfo info { get { return _info; } }
	}
}
