/*
 * Holds a named layer of sprites and windows, each kept in a dictionary keyed by name, which can
 * be built empty or from an XML element and written back to XML in the same shape. Sprites are
 * given this layer as Parent whenever they enter it, through the XML constructor, Add or
 * ReplaceOrInsert; windows are stored without a parent link. Clone builds a new layer with the
 * same name and adds each child's own Clone through Add.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Bravonex.Helper;

namespace Bravonex.Record
{
public class Layer
{
	public bool foldout = true;
	private string name;
	private Dictionary<string, Sprite> sprites;
	private Dictionary<string, Window> windows;
	
	public Layer(string name) {
		this.name = name;
		sprites = new Dictionary<string, Sprite>();
		windows = new Dictionary<string, Window>();
	}
	public Layer(XElement e) {
		foldout = true;
		name = e.AttributeNNStrictString("name");
		// Child elements are matched by the class name "Sprite", and ToDictionary throws if two
		// sprites in the element share a name.
		sprites = e.Elements(typeof(Sprite).Name).Select(e1 => new Sprite(e1)).ToDictionary(sprite => sprite.Name);
		foreach (var kv in sprites) {
			kv.Value.Parent = this;
		}
		
		// Windows read here get no Parent assignment, unlike the sprites above.
		windows = e.Elements(typeof(Window).Name).Select(e1=> new Window(e1)).ToDictionary(window => window.Name);
	}
	
	/// <summary>
	/// Warning. It is not deep copy!
	/// </summary>
	public Layer Clone()
	{
		var clone = new Layer(Name);
		foreach (var spr in sprites.Values) {
			clone.Add(spr.Clone());
		}
		foreach (var wnd in windows.Values) {
			clone.Add(wnd.Clone());
		}
		return clone;
	}
	
	public XElement Write()
	{
		return new XElement(typeof(Layer).Name,
			new XAttribute("name", name),
			sprites.Values.Select(sprite=>sprite.Write()),
			windows.Values.Select(window=>window.Write())
			);
	}
	
	
	public string Name {
		get {
			return name;
		}
		set {
			name = value;
		}
	}
	public IEnumerable<Sprite> Sprites {
		get {
			return sprites.Values;
		}
	}
	public IEnumerable<Window> Windows {
		get {
			return windows.Values;
		}
	}
	
	public void Add(Sprite sprite)
	{
		sprite.Parent = this;
		// The key is the sprite's Name at the time of adding, and Dictionary.Add throws if that
		// name is already present.
		sprites.Add(sprite.Name, sprite);
	}
	public void Add(Window window)
	{
		windows.Add(window.Name, window);
	}
	/// <summary>
	/// Returns null when no sprite has that name, because TryGetValue leaves the out value at its
	/// default.
	/// </summary>
	public Sprite Find(string name)
	{
		Sprite sprite;
		sprites.TryGetValue(name, out sprite);
		return sprite;
	}
	public Window FindWindow(string name)
	{
		Window window;
		windows.TryGetValue(name, out window);
		return window;
	}
	public void Remove(string name) {
		sprites.Remove(name);
	}
	public void Remove(Sprite sprite)
	{
		Remove(sprite.Name);
	}
	public void RemoveWindow(string name)
	{
		windows.Remove(name);
	}
	/// <summary>
	/// Keys by the given name rather than sprite.Name, so Find must use this name; an existing
	/// entry is overwritten instead of throwing as Add would.
	/// </summary>
	public void ReplaceOrInsert(string name, Sprite sprite)
	{
		if (sprites.ContainsKey(name)) {
			sprites[name] = sprite;
		}
		else {
			sprites.Add (name, sprite);
		}
		sprite.Parent = this;
	}
}
}
