/*
 * Runs iterator-based tasks a few at a time on the dispatcher's per-frame update event. QueueTask
 * accepts only tasks still in the Created status. Each update first moves queued tasks into the
 * running list until MaxTasks are running, then advances every running task one step with MoveNext
 * and drops those that finish. The lazily created singleton subscribes to the update event in
 * Init, and DestroyInstance unsubscribes and clears it, so the next Instance access builds a fresh
 * runner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class BackgroundTaskRunner : Aiming.IteratorTasks.ITaskScheduler {
	private static BackgroundTaskRunner _instance = null;
	
	public static BackgroundTaskRunner Instance {
		get {
			if (_instance == null) {
				_instance = new BackgroundTaskRunner ();
				_instance.Init ();
			}
			return _instance;
		}
	}
	
	public void DestroyInstance ()
	{
		LanmeTiaEventDispatcher.Instance.onUpdate -= onUpdate;
		_instance = null;
	}
	
	public int MaxTasks { get; set; }
	
	public static void EnqueueTask (Aiming.IteratorTasks.Task task)
	{
		Instance.QueueTask (task);
	}
	
	public void QueueTask (Aiming.IteratorTasks.Task task)
	{
		if (task.Status != Aiming.IteratorTasks.TaskStatus.Created)
			throw new System.InvalidOperationException ();
		lock (taskQueue) {
			this.taskQueue.Enqueue (task);
		}
	}
	
	private List<Aiming.IteratorTasks.Task> runningTasks = new List<Aiming.IteratorTasks.Task> ();
	private Queue<Aiming.IteratorTasks.Task> taskQueue = new Queue<Aiming.IteratorTasks.Task> ();

	private void Init ()
	{
		MaxTasks = 4;
		LanmeTiaEventDispatcher.Instance.onUpdate += onUpdate;
	}
	
	private void onUpdate (object sender, LanmeTia.CustomEventArgs<string> a)
	{
		// With MaxTasks 4, three running and five queued, exactly one queued task starts this
		// frame.
		while (taskQueue.Count > 0 && runningTasks.Count < MaxTasks) {
			Aiming.IteratorTasks.Task task;
			lock (taskQueue) {
				task = taskQueue.Dequeue ();
			}
			runningTasks.Add (task);
		}
		
		runningTasks.RemoveAll (delegate (Aiming.IteratorTasks.Task task) {
			return !task.MoveNext ();
		});
	}
}
