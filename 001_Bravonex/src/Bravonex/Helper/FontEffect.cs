/*
 * Lists three text rendering effects: normal, border and shadow.
 */
namespace Bravonex.Helper
{
	public enum FontEffect {
		normal,
		border,
		shadow,
	}
}
