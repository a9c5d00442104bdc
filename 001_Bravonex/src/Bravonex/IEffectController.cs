/*
 * Declares an effect that can destroy itself through a single method.
 */
namespace Bravonex
{
	public interface IEffectController
	{
		void DestroySelf ();
	}
}
