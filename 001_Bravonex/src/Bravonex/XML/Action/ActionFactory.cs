/*
 * Turns XML action elements into sprite actions. ActionFactory maps each element's local name to
 * an action class, and every action reads its name and easing through BaseAction. Each Eval
 * returns a StepEval that pairs two delegates. play animates a live sprite through a counter, and
 * forward writes the action's end state into a Bravonex.Record.Sprite. Move and Enlarge leave
 * forward null when their easing ends at 0, and Quake's forward does nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.XML;

namespace Bravonex.XML.Action {
    public class StepEval {
	public Func<SpriteInterface, ICounter> play;
	public Action<Bravonex.Record.Sprite> forward;
    }

    public class BaseAction {
	string name;
	Func<float, float> easing;

	public BaseAction(XElement e) {
	    name = e.AttributeStrictString("name");
	    // An unknown easing_type throws. Parabolic takes its gradients from grad_start and
	    // grad_end, defaulting to 2 and 0.
	    switch(e.AttributeString("easing_type", "linear")) {
	    case "linear":
		easing = EasingBuilder.Linear();
		break;
	    case "parabolic":
		easing = EasingBuilder.Parabolic(
		    e.AttributeFloat("grad_start", 2.0f),
		    e.AttributeFloat("grad_end", 0.0f));
		break;
	    case "upward_convex": // parabolicで上に凸、始端,終端が0
		// 4t(1-t) is 0 at t = 0 and t = 1 and peaks at 1 when t = 0.5, so the target is reached
		// halfway and the value then returns to its start.
		easing = (t) => 4.0f * t * (1.0f - t);
		break;
	    default:
		throw new Exception();
	    }
	}

	public string Name {
	    get { return name; }
	}

	public Func<float, float> Easing {
	    get { return easing; }
	}

	// Actionで指定した画像の再読み込み
	public virtual void Reserve() {}
	public virtual void Load(bool isForward, bool isPlaying) {}
    }

    internal static class ActionFactory {
	static ActionInterface CreateAction(XElement e, IImageManager manager, Bravonex.Class.ConstantValueTable table) {
	    switch(e.Name.LocalName) {
	    case "show":
		return new Show(e, manager, table);
	    case "hide":
		return new Hide(e);
	    case "move":
		return new Move(e);
	    case "enlarge":
		return new Enlarge(e);
	    case "blend":
		return new Blend(e);
	    case "wave":
		return new Wave(e);
	    case "quake":
		return new Quake(e);
	    case "#comment":
		// いかなるアクションにも引っかからないコメントは無視する
		return null;
	    default:
		Debug.LogWarning("Unknown action:" + e.Name.LocalName);
		return null;
	    }
	}

	/// <summary>
	/// The query is deferred, so each enumeration calls CreateAction again and builds new action
	/// objects. Null results from comments and unknown names are dropped.
	/// </summary>
	public static IEnumerable<ActionInterface> Create(IEnumerable<XElement> list, IImageManager manager, Bravonex.Class.ConstantValueTable table) {
	    return list
		.Select(e => CreateAction(e, manager, table))
		.Where(action => action != null);
	   }
    }

    public class Blend : BaseAction, ActionInterface {
	string key;
	float alpha;

	public Blend(XElement e) : base(e) {
	    key = e.AttributeStrictString("key", ActionVariables.DefaultName);
	    alpha = e.AttributeFloat("alpha");
	}

	IEventCounter Start(SpriteInterface layer) {
	    Color original;
	    // ブレンドの適用
	    Action<Color> function = layer.Variables.AddBlend(key, out original);
	    var blend = original;
	    // Only alpha differs: the target keeps the original RGB, so the interpolation changes
	    // opacity from the original alpha to alpha.
	    blend.a = alpha;
	    return new UpdateCounter {
		Easing = Easing,
		CallUpdate = t => {
		    function(original * (1.0f - t) + blend * t);
		}
	    };
	}

	public StepEval Eval(Bravonex.Record.Sprite current) {
	    var originalColor = current.Blend(key);
	    return new StepEval () {
		play = Start,forward = layer => {
		// Forward writes alpha regardless of easing, starting from white when the record has no
		// blend for this key.
		Color c = originalColor ?? Color.white;
			c.a = alpha;
			layer.AddBlend(key, c);
		}
	    };
	}
    }

    public class Enlarge : BaseAction, ActionInterface {
	string key;
	Vector2 size;

	public Enlarge(XElement e) : base(e) {
	    key = e.AttributeStrictString("key", ActionVariables.DefaultName);
	    size.x = e.AttributeFloat("x", 1.0f);
	    size.y = e.AttributeFloat("y", 1.0f);
	}

	IEventCounter Start(SpriteInterface layer) {
	    Vector2 original;
	    Action<Vector2> function = layer.Variables.AddScale(key, out original);
	    return new UpdateCounter {
		Easing = Easing,
		CallUpdate = t => {
		    function(original * (1.0f - t) + size * t);
		}
	    };
	}

	public StepEval Eval(Bravonex.Record.Sprite current) {
	    var originalSize = current.Scale(key);
	    // With linear easing, Easing(1) = 1 and the end size is size. With upward_convex,
	    // Easing(1) = 0, the size returns to the original, and forward stays null.
	    Vector2 terminalSize =
		(originalSize ?? Vector2.one) * (1.0f - Easing(1.0f)) +
		size * Easing(1.0f);
	    return new StepEval {
		play = Start,
		forward = Mathf.Approximately(Easing(1.0f), 0) ? (Action<Bravonex.Record.Sprite>)null : layer => {
			layer.AddScale(key, terminalSize);
		    }
	    };
	}
    }

    public class Hide : BaseAction, ActionInterface {
	public Hide (XElement e) : base(e) { }

	public StepEval Eval(Bravonex.Record.Sprite current) {
	    // Playing hides the layer, and forward removes the sprite from its parent record.
	    return new StepEval () {
		play = layer => layer.Hide (),
		forward = layer => layer.Parent.Remove (layer)
	    };
	}
    }

    public class Move : BaseAction, ActionInterface {
	string key;
	Vector2 pos;

	public Move(XElement e) : base(e) {
	    key = e.AttributeStrictString("key", ActionVariables.DefaultName);
	    pos.x = e.AttributeFloat("x", 0.0f);
	    // y is negated and both values are divided by PixelsToUnits to go from y-down pixels to
	    // y-up units; x = 200, y = 50 gives (2, -0.5) at 100 pixels per unit.
	    pos.y = -e.AttributeFloat("y", 0.0f);
	    pos /= Utility.PixelsToUnits;
	}

	IEventCounter Start(SpriteInterface layer) {
	    Vector2 original;
	    Action<Vector2> function = layer.Variables.AddPosition(key, out original);
	    return new UpdateCounter {
		Easing = Easing,
		CallUpdate = t => {
		    function(original * (1.0f - t) + pos * t);
		}
	    };
	}

	public StepEval Eval(Bravonex.Record.Sprite current) {
	    var originalPosition = current.Position(key);
	    // Same end-state rule as Enlarge, starting from the origin when the record has no position
	    // for the key.
	    Vector2 terminalPosition =
		(originalPosition ?? Vector2.zero) * (1.0f - Easing(1.0f)) +
		pos * Easing(1.0f);
	    return new StepEval {
		play = Start,
		forward = Mathf.Approximately(Easing(1.0f), 0) ? (Action<Bravonex.Record.Sprite>)null : layer => {
			layer.AddPosition(key, terminalPosition);
		    }
	    };
	}
    }

    public class Quake : BaseAction, ActionInterface {
	string key;
	float amplitude;
	float frequency;

	public Quake(XElement e) : base(e) {
	    // Unless a key is given, the shake is written under its own key "__quake__", and the
	    // amplitude is converted from pixels to units.
	    key = e.AttributeStrictString("key", "__quake__");
	    amplitude = e.AttributeFloat("amplitude") / Utility.PixelsToUnits;
	    frequency = e.AttributeFloat("frequency");
	}

	IEventCounter Start(SpriteInterface layer) {
	    float range = Mathf.PI;
	    Vector2 original;
	    Action<Vector2> function = layer.Variables.AddPosition(key, out original);

	    CyclicCounter result = new CyclicCounter ();
	    result.Frequency = frequency * 0.5f;
	    // radian
	    float rad = UnityEngine.Random.Range (-Mathf.PI, Mathf.PI);
	    // Both points start at zero, so the first leg moves out from the resting position.
	    Vector2 startFrom = Vector2.zero;
	    Vector2 goTo = Vector2.zero;

	    // 開始時に呼ぶ会数
	    result.CallFrontInner = () => {
		startFrom = goTo;
		rad += Mathf.PI - range * (UnityEngine.Random.value - 0.5f);
		goTo = amplitude * new Vector2 (Mathf.Cos (rad), Mathf.Sin (rad));
	    };
	    result.CallUpdate = t => {
		function (Vector2.Lerp (startFrom, goTo, t));
	    };
	    // When the counter ends, the offset is set back to zero.
	    result.CallBack = () => {
		function (Vector2.zero);
	    };

	    return result;
	}

	/// <summary>
	/// A quake leaves no end state, so forward does nothing.
	/// </summary>
	public StepEval Eval(Bravonex.Record.Sprite current) {
		return new StepEval () {
		    play = Start, forward = layer => {}
		};
	}
    }
}
