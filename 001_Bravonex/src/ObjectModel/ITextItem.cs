/*
 * Declares a text item that reports its width.
 */
namespace ObjectModel
{
	public interface ITextItem
	{
		float Width { get; }
	}
}
