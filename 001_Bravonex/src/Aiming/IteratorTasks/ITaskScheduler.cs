/*
 * Declares a scheduler that accepts Task objects through its QueueTask method.
 */
namespace Aiming.IteratorTasks
{
	public interface ITaskScheduler
	{
		void QueueTask(Task task);
	}
}
