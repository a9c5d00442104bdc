/*
 * Lays out a message as line objects under a parent GameObject. TextMessageBase.Create walks the
 * items left to right and wraps to the indent whenever the next item would pass the available
 * width, and a subclass's CreateLine turns each group into one line object. When Position is set,
 * all items instead go into one line at an absolute position with line -1. TextMessage measures
 * phrases through a font, and ImageMessage places a single inline image item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Class;
using Bravonex.Lib.RenderedFont;
using Bravonex.Lib.Asset;

namespace ObjectModel
{
public class ImageTextItem : ITextItem
{
	public ImageTextItem() {
	}
	public float Width { get; set; }
	public float Height { get; set; }
	public ImageInterface Image { get; set; }
}

public class ImageMessage : TextMessageBase<ImageTextItem>, ITextMessage
{
	private ImageTextItem image;
	private WordParams param;
	private float duration;
	public ImageMessage(ImageTextItem image, WordParams param, float duration)
	{
		this.image = image;
		this.param = param;
		this.duration = duration;
	}
	protected override IEnumerable<ImageTextItem> Items {
		get {
			return new ImageTextItem[]{image};
		}
	}
	protected override StyleTable.TextPosition Position {
		get {
			return param.position;
		}
	}

	protected override ITextString CreateLine(IEnumerable<ImageTextItem> items, GameObject parent, Vector2 pos, int line)
	{
		var go = Prefab<BravonexTextImage>.Create("img", parent);
		// Width and Height are taken from the items' pixel sizes before the loop below converts
		// each item to units in place, so a second call on the same item would divide it again.
		go.Width = items.Select(item=>item.Width).Sum();
		go.Height = items.Select(item=>item.Height).Max() * 0.5f;// size bigger thouse of characters
		go.Line = line;
		go.Duration = duration;
		foreach (var item in items) {
			item.Width /= Utility.PixelsToUnits;
			item.Height /= Utility.PixelsToUnits;
		}
		go.Offset = pos / Utility.PixelsToUnits;
		go.Images = items;
		return go;
	}
}

public class Phrase : ITextItem
{
	private string text;
	private IRenderedFont font;
	private float? width;
	private CharAndInfo[] info;
	
	public Phrase(string text, IRenderedFont font)
	{
		this.text = text;
		this.font = font;
		// The phrase's characters are registered with the font as soon as the phrase is built.
		font.AddRequestChars(text);
	}
	public string Text {
		get {
			return text;
		}
		set {
			text = value;
		}
	}
	public float Width {
		get {
			// Width is computed lazily: the first read fetches Info from the font, and the Info
			// setter fills width.
			if (!width.HasValue) {
				Info = font.GetInfo(text);
			}
			return width.Value;
		}
	}
	public CharAndInfo[] Info {
		get {
			return info;
		}
		set {
			info = value;
			// Width is the sum of the character advances, for example 10, 12 and 8 give 30.
			width = info.Sum(i => i.info.advance);
		}
	}
}

public class TextMessage : TextMessageBase<Phrase>, ITextMessage
{
	private Phrase[] phrases;
	private WordParams param;
	private float duration;
	
	public TextMessage(IEnumerable<string> phrases, WordParams param, float duration)
	{
		// collect new text
		this.phrases = phrases.Select(str=>new Phrase(str, param.charset.Font)).ToArray();
		this.param = param;
		this.duration = duration;
	}

	protected override IEnumerable<Phrase> Items {
		get {
			return phrases;
		}
	}
	protected override StyleTable.TextPosition Position {
		get {
			return param.position;
		}
	}
	
	protected override ITextString CreateLine(IEnumerable<Phrase> items, GameObject parent, Vector2 pos, int line)
	{
		// Info is filled when Width is first read, which the flow layout in Create does for every
		// item before it calls here.
		var charInfos = items.SelectMany(item => item.Info);
		var go = Prefab<BravonexText>.Create("text", parent);
		go.Offset = pos / Utility.PixelsToUnits;
		go.Line = line;
	
		go.Height = param.charset.Size;
		go.Charset = param.charset;
		go.Style = param.style;
		go.Info = charInfos.ToList();
		go.Duration = duration;
		return go;
	}
	public override IEnumerable<ITextString> Create(GameObject parent, Vector2 size, float x, float indent, int line)
	{
		// Called before base.Create, so it comes before any Phrase width is read or any line is
		// built.
		param.charset.Font.WillRender();// important
		return base.Create(parent, size, x, indent, line);
	}
}

public abstract class TextMessageBase<Type> where Type : ITextItem
{
	// for child
	protected abstract IEnumerable<Type> Items {get;}
	protected abstract ITextString CreateLine(IEnumerable<Type> items, GameObject parent, Vector2 pos, int line);
	protected abstract StyleTable.TextPosition Position {get;}
				
	public virtual IEnumerable<ITextString> CreateAbsolute(GameObject parent, Vector2 size)
	{
		// The position is resolved inside a rect spanning the full size, with its origin at zero.
		var abosolutePosition = Position.Position(new Rect(0,0,size.x,size.y));
		var go = CreateLine(Items, parent, abosolutePosition, -1);
		return new ITextString[]{go};
	}
	
	// work function
	public virtual IEnumerable<ITextString> Create(GameObject parent, Vector2 size, float x, float indent, int line)
	{
		// A non-null Position skips wrapping completely.
		if (Position!=null) {
			return CreateAbsolute(parent, size);
		}
		var results = new List<ITextString>();
		var items = new List<Type>();
		var pos = new Vector2(x, 0);
		foreach (var item in Items) {
			// Example: with size.x 100, x at 90 and an item 20 wide, 110 > 100, so the pending
			// items become one line, then x and pos.x reset to the indent and line advances. An
			// item wider than the whole line still goes alone on its own line.
			if (x + item.Width > size.x) {
				// When the first item already overflows there is nothing to emit, but line is
				// still advanced.
				if (items.Count>0) {
					results.Add(CreateLine(items, parent, pos, line));
				}
				items.Clear();
				// next
				pos.x = x = indent;
				line ++;
			}
			items.Add(item);
			x += item.Width;
		}
		// Flushes the items left after the loop as the final line.
		if (items.Count>0) {
			results.Add(CreateLine(items, parent, pos, line));
		}
		return results;
	}
}

}
