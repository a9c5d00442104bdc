/*
 * Holds one selectable choice: its text, whether it may be chosen, and the action run by Call.
 * Call throws instead of running when the choice is disabled.
 */
using System;
using UnityEngine;

namespace Bravonex.Scenario {
    public class Option {
	private string text;
	private bool enabled;
	private Action call;

	public Option(string text, bool enabled, Action call) {
	    this.text = text;
	    this.enabled = enabled;
	    this.call = call;
	}

	public string Text {
	    get { return text; }
	}

	public bool Enabled {
	    get { return enabled; }
	}

	public void Call() {
	    if(!enabled)
		throw new Exception("You chose disabled select:" + text);
	    call();
	}
    }
}
