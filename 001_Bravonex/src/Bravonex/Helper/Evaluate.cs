/*
 * Generic contract for anything that computes and returns a value when asked.
 */
namespace Bravonex.Helper
{
	public interface Evaluate<Type>
	{
		Type Eval ();
	}
}
