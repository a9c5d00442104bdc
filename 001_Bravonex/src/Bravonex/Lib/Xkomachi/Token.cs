/*
 * Declares a token that evaluates to an Object value.
 */
using System;

namespace Bravonex.Lib.Xkomachi
{
	public interface Token
	{
		Object Eval ();
	}
}
