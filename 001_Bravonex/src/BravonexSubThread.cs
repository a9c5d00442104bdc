/*
 * Plays step players one after another. The first PlayAction assignment starts at once, and later
 * ones are queued and started from the previous player's end callback. When the queue is empty,
 * the component destroys itself and changes its name so that name lookups miss it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Scenario;

public class BravonexSubThread : BravonexThread
{
	string _name;
	Queue<IStepPlayer> actionQueue;
	
	public override string Name {
		get { return _name; }
	}
	
	public override IStepPlayer PlayAction {
		get {
			return base.PlayAction;
		}
		set {
			if (actionQueue == null) {
				actionQueue = new Queue<IStepPlayer>();
				base.PlayAction = value;
				base.PlayAction.AddCallBack(OnEnd);
			}
			else {
				actionQueue.Enqueue(value);
			}
		}
	}
	
	public void SetName(string _name) {
		this._name = _name;
	}
	
	void OnEnd() {
		if (actionQueue.Count > 0) {
			base.PlayAction = actionQueue.Dequeue();
			base.PlayAction.AddCallBack(OnEnd);
		}
		else {
			Destroy(this);
			_name = "__Destroyed__";
		}
	}
}
