/*
 * Declares a progress sink whose Report method receives values of type T.
 */
using System;

namespace Aiming.IteratorTasks
{
	public interface IProgress<T>
	{
		void Report(T value);
	}
}
