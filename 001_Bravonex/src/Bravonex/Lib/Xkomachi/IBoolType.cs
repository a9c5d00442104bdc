using System;

namespace Bravonex.Lib.Xkomachi
{
	/// <summary>
	/// Object here resolves to Bravonex.Lib.Xkomachi.Object, not System.Object, because the type in
	/// the current namespace wins over the using directive.
	/// </summary>
	public interface IBoolType: Object
	{
		bool ToBool ();
	}
}
