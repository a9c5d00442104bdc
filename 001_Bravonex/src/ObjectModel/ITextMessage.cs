/*
 * Declares a message that lays itself out as ITextString items under a parent, given a size, start
 * x, indent and line.
 */
using Bravonex;
using Bravonex.Helper;
using System.Collections.Generic;
using UnityEngine;
namespace ObjectModel
{
	public interface ITextMessage
	{
		IEnumerable<ITextString> Create (GameObject parent, Vector2 size, float x, float indent, int line);
	}
}
