/*
 * Declares an object that reports whether it is done.
 */
namespace LanmeTia
{
	public interface IIsDone
	{
		bool IsDone { get; }
	}
}
