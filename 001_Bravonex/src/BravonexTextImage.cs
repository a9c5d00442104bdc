/*
 * Inline run of images inside a text line. Show creates one sprite per image item, placed left to
 * right, and returns their fade-in counters using the stored duration, so Duration and Images must
 * be set before Show. A second Show, or ShowImmediate, reuses the cached counters, and
 * ShowImmediate skips them to the end.
 */
using UnityEngine;
using Bravonex;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Bravonex.Helper;
using ObjectModel;

public class BravonexTextImage : BravonexBehaviour, ITextString, Prefabable
{
	float duration;
	Vector2 offset;
	IList<ImageTextItem> images;
	IList<ICounter> counters;
       
	public float Width {
		get;
		set;
	}
		
	public float Height {
		get;
		set;
	}
        
	public int Line {
		get;
		set;
	}
        
	public Vector2 Offset {
		get {
			return offset; 
		}
		set {
			offset = value;
			transform.AssignPosition(offset);
		}
	}
		
	public TextAnchor Anchor {
		set {
		}
	}
	
	public IEnumerable<ActionBehaviour> Show() {
		// After ShowImmediate the images exist already; their counters are handed out again.
		if (counters != null) {
			return counters.Cast<ActionBehaviour>();
		}
		Vector2 sum = Vector2.zero;
		this.counters = this.images.Select(image => {
			var attribute = new Bravonex.FreeSpriteAttribute(image.Image.Key, 0, gameObject);
			IImageController obj = attribute.Create(image.Image);
			var pos = sum;
			// Each image is centred horizontally in its own slot and sits below the line top; for
			// example, widths 40 then 60 give x centres 20 and 70.
			pos.x += image.Width * 0.5f;
			pos.y = image.Height * -0.5f;
			obj.Offset = pos;
			obj.Variables.Reflesh();
			sum.x += image.Width;
			var a = obj.FadeIn();
			a.Duration = duration;
			return a;
		}).ToList();
		return counters.Cast<ActionBehaviour>();
	}
	
	public void ShowImmediate() {
		if (counters == null) {
			Show();
		}
		foreach (var com in counters) {
			com.Skip();
		}
	}
		
	public float Duration {
		set { duration = value; }
	}
	
	public IEnumerable<ImageTextItem> Images {
		set { images = value.ToList(); }
	}
		
	public void OnCreate() {
			
	}
}
