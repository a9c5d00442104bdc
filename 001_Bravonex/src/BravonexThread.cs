/*
 * Base component for a playback thread that advances its current step player on each Update.
 * Threads are components on one game object: AddThread attaches a named sub thread, and FindThread
 * returns the first one whose name matches. An exception during an update is logged and disables
 * the component, which halts that thread.
 */
using UnityEngine;
using System;
using System.Threading;
using Bravonex;
using Bravonex.Helper;
using System.Linq;
using Bravonex.Scenario;

public abstract class BravonexThread : BravonexBehaviour
{
	IStepPlayer playAction;
        
	// Thread information.
	public abstract string Name {
		get;
	}
		
	// Play method.
	public virtual IStepPlayer PlayAction {
		get { return playAction; }
		set { playAction = value; }
	}
	
	// Thread methods.
	public BravonexThread AddThread(string _name) {
		var child = gameObject.AddComponent<BravonexSubThread>();
		child.SetName(_name);
		return child;
	}
        
	public BravonexThread FindThread(string _name) {
		var threads = gameObject.GetComponents<BravonexThread>();
		return threads.FirstOrDefault(thread => thread.Name == _name);
	}
	
	// Unity methods.
	void Update() {
		try {
			if (playAction != null) {
				playAction.Update();
			}
		}
		catch (Exception e) {
			Debug.LogException(e);
			enabled = false;
		}
	}
}
