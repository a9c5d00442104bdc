/*
 * Declares a value of this namespace's Object type that converts to an int.
 */
using System;

namespace Bravonex.Lib.Xkomachi
{
	public interface IIntType: Object
	{
		int ToInt ();
	}
}
