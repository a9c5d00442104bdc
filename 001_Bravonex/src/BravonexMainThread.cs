/*
 * Runs the main scenario thread. It keeps a list of recorded scenario groups, each holding record
 * nodes, and installs a new step player whenever a script is set or restored. SetScenario appends
 * either a new group, when the scenario id changes, or a new node to the last group, and then
 * starts the script. JumpTo replaces the whole record list, rebuilds the state of its last node
 * asynchronously, and steps to a content id. The backlog flag stops CallBacklog from opening a
 * second backlog, and this component's updates stay disabled until CloseBacklog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Class;
using Bravonex.Helper;
using Object = UnityEngine.Object;
using ScenarioScript = Bravonex.XML.Scenario.Script;
using RecordScript = Bravonex.Record.Script;


public class BravonexMainThread : BravonexThread, Prefabable {
   
	ScenarioScript script;
	List<Scenario> recordScenario;
	BacklogManager backlog;
	bool isBacklogLocked;

	// Thread info.
	public override string Name {
		get { return Utility.MainThreadName; }
	}

	// Get & Set scenario script.
	public Point Terminal {
		set {
			// At least one recorded group must exist here, because Last() throws on an empty list,
			// for example after Clear.
			recordScenario.Last().LastNode.Terminal = value;
		}
	}

	public ScenarioScript Script {
		get { return script; }
	}

	public void LockBacklog() {
		isBacklogLocked = true;
	}
	
	public void UnlockBacklog() {
		isBacklogLocked = false;
	}
	
	// Set & Jump to scenario script.
	public void SetScenario(ScenarioScript script) {
		RecordScript lastRec;
		// A new record group starts for the first script or when the scenario id differs; within
		// the same scenario only a node for the new script id is added.
		if (this.script == null || this.script.Scenario.Id != script.Scenario.Id) {
			var recNode = new Point(script.Scenario.Id, script.Id, 0);
			var save = new Save(recNode, Manager.State);
			var recGroup = new Scenario(save);
			recordScenario.Add(recGroup);
			lastRec = recGroup.FirstNode;
		}
		else {
			lastRec = new RecordScript(script.Id);
			recordScenario.Last().AddNode(lastRec);
		}
		this.script = script;
		// The previous player is interrupted before it is replaced.
		if (PlayAction != null) {
			PlayAction.Interrupt();
		}
		var step = this.script.Create();
		lastRec.Step = step;
		PlayAction = new IterativeStepPlay<IContent>(step);
		this.script.Load(0, null);
	}
	
	public void JumpTo(List<Scenario> recordScenario, int contentId, Action onFinish) {
		this.recordScenario = recordScenario;
		RecordScript recordScript = recordScenario.Last().LastNode;
		
		// The lock is cleared only inside the Load callback, after the step has reached contentId
		// and just before the state is applied.
		Manager.GetInitialState(recordScenario.Last(), recordScenario.Last().NodesCount - 1, (table, initState) => {
			this.script = table.FindScenarioScript(recordScript.Id, Manager);
			var step = this.script.Create(initState);
			recordScript.Step = step;
			PlayAction = new IterativeStepPlay<IContent>(step);
			this.script.Load(1, () => {
				step.StepTo(contentId);
				
				isBacklogLocked = false;
				Manager.SetState(step.State, this.script.Table, onFinish);
			});
		});
	}
	
	public IEnumerable<XElement> XMLWrite() {
		return recordScenario.Select(nodeGroup => nodeGroup.Write());
	}
	
	// Utility methods.
	public void Clear() {
		script = null;
		isBacklogLocked = false;
		// Sub threads are renamed before Destroy, which Unity defers to the end of the frame, so
		// FindThread stops matching their old name at once.
		foreach (var child in GetComponents<BravonexSubThread>()) {
			child.SetName("__transhed__");
			child.enabled = false;
			Destroy(child);
		}
		recordScenario.Clear();
	}
	
	public void Play() {
		gameObject.SetActive(true);
	}
	
	public void Pause() {
		// Every thread component on this object must have a PlayAction set when Pause is called.
		foreach (var thread in GetComponents<BravonexThread>()) {
			thread.PlayAction.Interrupt();
		}
		gameObject.SetActive(false);
	}

	public BacklogManager Backlog {
		get { return backlog; }
	}

	public BacklogManager CallBacklog() {
		if (isBacklogLocked) {
			return null;
		}
		LockBacklog();
		// Disabling the component stops the inherited Update, so the main player does not advance
		// while the backlog is open.
		enabled = false;
		return backlog = new BacklogManager(Manager, recordScenario);
	}

	public void CloseBacklog() {
		backlog = null;
		enabled = true;
		UnlockBacklog();
	}
	
	// Unity methods.
	void Awake() {
		recordScenario = new List<Scenario>();
		isBacklogLocked = false;
	}

	public void OnCreate() {
		
	}
}
