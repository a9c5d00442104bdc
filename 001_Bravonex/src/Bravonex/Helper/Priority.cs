/*
 * Lists five priority levels, ordered from veryHigh down to veryLow.
 */
namespace Bravonex.Helper
{
	public enum Priority
	{
		veryHigh,
		high,
		normal,
		low,
		veryLow,
	}
}
