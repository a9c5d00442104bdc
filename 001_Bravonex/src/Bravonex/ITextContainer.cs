/*
 * Declares a text area whose Stream method turns an ITextMessage into a sequence of
 * ActionBehaviour steps. It also has a Speaker container and calls for indent, line breaks and
 * paired ignore markers.
 */
using UnityEngine;
using ObjectModel;
using Bravonex.Helper;
using System.Collections.Generic;
using System.Collections;

namespace Bravonex
{
	public interface ITextContainer
	{
		ITextContainer Speaker { get; }

		IEnumerable<ActionBehaviour> Stream (ITextMessage texts);

		void SetIndent ();
		void IgnoreStart ();
		void IgnoreEnd ();
		bool CurrentLineIsEmpty ();
		void BreakLine ();
	}



}
