/*
 * Lists five lifecycle states for a Task, starting with Created and ending with Faulted.
 */
namespace Aiming.IteratorTasks
{
	public enum TaskStatus
	{
		Created,
		Running,
		RanToCompletion,
		Canceled,
		Faulted
	}
}
