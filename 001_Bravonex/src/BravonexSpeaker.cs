/*
 * Displays a speaker's text by creating text objects as children and showing them at once, with
 * nothing to animate. The Style setter gives a base position and anchor; SetPosition adds the
 * given offset to that base. ActionVariables are held in a holder created in Awake and emptied in
 * OnDestroy. The Variables setter registers this object as their setter and refreshes them, so
 * positions and scales are pushed through SetPosition and SetScale.
 */
using UnityEngine;
using Bravonex.Helper;

using System;
using System.Linq;
using System.Collections.Generic;

public class BravonexSpeaker : BravonexBehaviour, Bravonex.ITextContainer, Bravonex.Helper.ActionVariables.Setter, Bravonex.Prefabable {

	Vector2 position;
	TextAnchor anchor;
	public Bravonex.Class.StyleTable.Speaker Style {
		set {
			position = value.Position;
			anchor = value.Anchor;
		}
	}

	public void Clear() {
		Utility.DestroyChildren(gameObject);
	}

	RefCounter<ActionVariables> variables;

	/// <summary>
	/// The setter uses the holder created in Awake, so it must not run before Awake.
	/// </summary>
	public virtual ActionVariables Variables {
		get { return variables.Item; }
		set {
			variables.Item = value;
			Variables.SetCallback(this);
			Variables.Reflesh();
		}
	}

	public int Identifier {
		get { return GetInstanceID(); }
	}
	/// <summary>
	/// Every Set method returns false; SetColor and SetIndex change nothing.
	/// </summary>
	public bool SetPosition(Vector2 pos) {
		transform.AssignPosition(position + pos);
		return false;
	}

	public bool SetScale(Vector2 size) {
		transform.AssignScale(size);
		return false;
	}

	public bool SetColor(Color col) {
		return false;
	}

	public bool SetIndex(int index) {
		return false;
	}

	public void OnVariablesUpdate() {
	}

#region implemented abstract members of Bravonex.ITextContainer

	public Bravonex.ITextContainer Speaker {get { return this; }}

	/// <summary>
	/// Texts are created with float.MaxValue as the first component of the size argument and shown
	/// at once. An empty sequence is returned, so callers have no per-character actions to run.
	/// </summary>
	public IEnumerable<ActionBehaviour> Stream(ObjectModel.ITextMessage texts) {
		foreach (var text in texts.Create(gameObject, new Vector2(float.MaxValue, 0.0f), 0.0f, 0.0f, 0)) {
			text.Anchor = anchor;
			text.ShowImmediate();
		}
		return Enumerable.Empty<ActionBehaviour>();
	}

	/// <summary>
	/// Indenting and ignore ranges throw NotSupportedException; line breaks do nothing.
	/// </summary>
	public void SetIndent() { throw new NotSupportedException(); }

	public void IgnoreStart() { throw new NotSupportedException(); }

	public void IgnoreEnd() { throw new NotSupportedException(); }

	public void BreakLine() {}

	public bool CurrentLineIsEmpty() { return false; }

#endregion

#region Inherited
	void Awake() {
		variables = new RefCounter<ActionVariables>();
	}
#endregion

#region Bravonex.Prefabable implementation

	public void OnCreate() {}

	/// <summary>
	/// Emptying the holder releases the variables when the object goes away.
	/// </summary>
	void OnDestroy() {
		variables.Item = null;
	}

#endregion
}
