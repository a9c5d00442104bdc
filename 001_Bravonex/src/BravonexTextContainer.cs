/*
 * Message window that lays out streamed text strings line by line and fades them, optionally over
 * a background sprite created under the same parent. Stream has the message create strings from
 * the current pen state (x, indent, lineIndex), records the tallest height of each line and
 * advances the pen. Flush later turns those heights into vertical offsets, so all Stream calls
 * must come before Flush. Indent, line break and ignore-wrap calls only change the pen state.
 * Clear destroys the children and resets the pen; the speaker is made in OnCreate and destroyed
 * together with this container.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using ObjectModel;
using Bravonex;
using Bravonex.XML.Scenario;
using Bravonex.Scenario;
using Bravonex.Record;
using Bravonex.Class;
using Bravonex.Helper;
using Value = System.String;
using Regex = System.Text.RegularExpressions.Regex;
using Path = System.IO.Path;

public class BravonexTextContainer : BravonexImageBase, IImageController, SpriteInterface, ITextContainer, Prefabable {
	
	IImageController background;
	
	Vector2 IImageController.Offset {
		set { Offset = value; }
	}
	
	Vector2 IImageController.Scale {
		set { Scale = value; }
	}
	
	public float TextWidth {
		get;
		set;
	}
	
	public float TextHeight {
		get;
		set;
	}
	
	public float LineHeight {
		get;
		set;
	}
	
	float wrapWidth;
	float x, indent;
	int lineIndex;
	SortedDictionary<int, float> lineHeights;
	List<ITextString> textStrings;
	
	public void AddOnLoad(Action action) {
		action.Call();
	}
	
	/// <summary>
	/// Graphics is queried again in every callback, so graphics added after the counter is made are
	/// faded too.
	/// </summary>
	public ICounter FadeIn() {
		return new UpdateCounter() {
			CallFront = () => {
				foreach (IGraphicController ctrl in Graphics) {
					ctrl.FadeOpacity = 0f;
				}
			},
			CallUpdate = (float t) => {
				foreach (IGraphicController ctrl in Graphics) {
					ctrl.FadeOpacity = t;
				}
			},
			CallBack = () => {
				foreach (IGraphicController ctrl in Graphics) {
					ctrl.FadeOpacity = 1f;
				}
			}
		};
	}
	
	public ICounter FadeOut() {
		return new UpdateCounter() {
			CallFront = () => {
				foreach (IGraphicController ctrl in Graphics) {
					ctrl.FadeOpacity = 1f;
				}
			},
			CallUpdate = (float t) => {
				foreach (IGraphicController ctrl in Graphics) {
					ctrl.FadeOpacity = 1f - t;
				}
			},
			CallBack = () => {
				foreach (IGraphicController ctrl in Graphics) {
					ctrl.FadeOpacity = 0f;
				}
				// FadeOut ends by calling DestorySelf, so Hide removes the window.
				DestorySelf();
			}
		};
	}
	
	public ICounter Transition(ImageInterface other) {
		ICounter counter = background.Transition(other);
		counter.AddCallBack(() => {
			// The transition replaces the background sprite, so the reference is looked up again
			// by its name suffix when the transition finishes.
			background = Parent.FindSprite(Name + "__back__") as BravonexImage;
		});
		return counter;
	}
	
	public ICounter Show(ImageInterface image) {
		if (image != null) {
			// Image with a background: transition. Image without one: create the background and
			// fade both in. No image with a background: fade the text in and the background out.
			// Otherwise: fade in the text only.
			if (background != null) {
				return Transition(image);
			} else {
				SpriteAttribute attr = new SpriteAttribute(Name + "__back__", Variables, Parent);
				background = attr.Create(image);
				return new SimultaneousCounter() {
					Counters = new List<ICounter>() {
						FadeIn(),
						background.FadeIn()
					}
				};
			}
		} else {
			if (background != null) {
				var counter = new SimultaneousCounter() {
					Counters = new List<ICounter>() {
						FadeIn(),
						background.FadeOut()
					}
				};
				// The field is cleared now, while the returned counter still fades out the old
				// background.
				background = null;
				return counter;
			} else {
				return FadeIn();
			}	
		}
	}
	
	public ICounter Hide() {
		if (background != null) {
			return new SimultaneousCounter() {
				Counters = new List<ICounter>() {
					FadeOut(),
					background.FadeOut()
				}
			};
		} else {
			return FadeOut();
		}
	}
	
	public override ActionVariables Variables {
		get {
			return base.Variables;
		}
		set {
			base.Variables = value;
			if (speaker != null) {
				speaker.Variables = base.Variables;
			}
		}
	}
	
	public override bool SetColor(Color col) {
		foreach (IGraphicController ctrl in Graphics) {
			ctrl.Color = col;
		}
		return false;
	}
	
	public override bool SetIndex(int index) {
		return false;
	}
	
	IEnumerable<IGraphicController> Graphics {
		get {
			// The result includes components on this object as well as on its children, and the
			// query runs again on each access.
			return
				GetComponentsInChildren<MonoBehaviour>()
				.Select(s => s as IGraphicController)
				.Where(s => s != null);
		}
	}
	
	public StyleTable.WindowStyle Style {
		set {
			Variables.PositionOrigin = value.Position;
			Offset = value.Message.Position;
			LineHeight = value.Message.LineHeight;
			// A new style resets wrapWidth to the new text width, which ends any IgnoreStart in
			// effect.
			wrapWidth = TextWidth = value.Message.Width;
			TextHeight = value.Message.Height;
			speaker.Style = value.Speaker;
		}
	}
	
	BravonexSpeaker speaker;
	
	public ITextContainer Speaker {
		get {
			return speaker;
		}
	}
	
	public IEnumerable<ActionBehaviour> Stream(ITextMessage texts) {
		Vector2 size = new Vector2(wrapWidth, TextHeight);
		// Here x is the horizontal position on line lineIndex, and indent is where x returns after
		// a line break.
		var strings = texts.Create(gameObject, size, x, indent, lineIndex);
		var groups =
			strings
			.GroupBy(ca => ca.Line)
			.Where(group => group.Key >= 0)
			.OrderBy(group => group.Key);
		
		foreach (var group in groups) {
			if (!lineHeights.ContainsKey(group.Key)) {
				lineHeights.Add(group.Key, 0f);
			}
			lineHeights[group.Key] = Mathf.Max(lineHeights[group.Key], group.Select(ca => ca.Height).Max());
		}
		foreach (var group in groups) {
			textStrings.AddRange(group);
		}
		var lastGroup = groups.LastOrDefault();
		if (lastGroup != null) {
			// On a new line x first resets to indent and then adds that line's widths; for
			// example, indent 20 and widths 30 and 40 give x = 90.
			if (lastGroup.Key != lineIndex) {
				lineIndex = lastGroup.Key;
				x = indent;
			}
			x += lastGroup.Select(ca => ca.Width).Sum();
		}
		
		// While skipping, every string is completed at once, and its Show sequence is still
		// returned.
		if (Manager.IsSkipping) {
			foreach (var str in strings) {
				str.ShowImmediate();
			}
		}
		return strings.SelectMany(ca => ca.Show());
	}
	
	public bool CurrentLineIsEmpty() {
		// Returns true when no kept string is on the current line, for example right after
		// BreakLine.
		return textStrings.FindLast(ts => ts.Line == lineIndex) == null;
	}
	
	public void BreakLine() {
		x = indent;
		lineIndex += 1;
	}
	
	public void SetIndent() {
		// Following lines start at the current pen position.
		indent = x;
	}
	
	public void ClearIndent() {
		indent = 0f;
	}
	
	public void IgnoreStart() {
		// The width passed to Create stays at float.MaxValue until IgnoreEnd restores TextWidth.
		wrapWidth = float.MaxValue;
	}
	
	public void IgnoreEnd() {
		wrapWidth = TextWidth;
	}
	
	public void Flush() {
		Variables.Reflesh();
		float h = 0f;
		SortedDictionary<int, float> cums = new SortedDictionary<int, float>();
		foreach (var pair in lineHeights) {
			cums.Add(pair.Key, h);
			h += pair.Value * LineHeight;
		}
		
		foreach (var textString in textStrings) {
			textString.Offset = new Vector2(textString.Offset.x, -cums[textString.Line] / Utility.PixelsToUnits);
		}
	}
	
	void ClearStream() {
		x = indent = 0f;
		wrapWidth = TextWidth;
		lineIndex = 0;
		
		lineHeights.Clear();
		textStrings.Clear();
	}
	
	public void Clear() {
		Utility.DestroyChildren(gameObject);
		speaker.Clear();
		ClearStream();
	}
	
	protected override void Awake() {
		// These defaults are set before ClearStream, so wrapWidth starts at 800.
		TextWidth = 800f;
		LineHeight = 1f;
		
		lineHeights = new SortedDictionary<int, float>();
		textStrings = new List<ITextString>(8);
		ClearStream();
		
		base.Awake();
	}
	
	public void OnCreate() {
		// The speaker is created under Parent's game object rather than this one, which is why
		// OnDestroy destroys it explicitly.
		speaker = Prefab<BravonexSpeaker>.Create(Name + "__Speaker__", Parent.gameObject);
		if (Variables != null) {
			speaker.Variables = Variables;
		}
	}
    
	protected override void OnDestroy() {
		Destroy(speaker.gameObject);
		base.OnDestroy();
	}
	string SpriteInterface.Name {
		get { return Name; }
		set { Name = value; }
	}
	
	int SpriteInterface.Index {
		get { return Index; }
	}
	
	int SpriteInterface.SortingIndex {
		get { return SortingIndex; }
		set { SortingIndex = value; }
	}
	Callback SpriteInterface.OnDestroyCallback {
		get { return OnDestroyCallback; }
		set { OnDestroyCallback = value; }
	}
}
