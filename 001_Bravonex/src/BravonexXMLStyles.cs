/*
 * Holds display styles read from one XML document: text colours and effects, character fonts,
 * anchored text positions, message windows, select layouts and text templates, each kept in its
 * own dictionary by key. Parse rebuilds the text, character, position, window and template
 * dictionaries from the root's "text", "charset", "position", "window" and "template" elements. It
 * throws on a key repeated within one kind, on unknown enumeration strings, and on a position that
 * does not name exactly one vertical and one horizontal edge. Awake creates empty dictionaries, so
 * Find calls made before Parse return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Bravonex;
using Bravonex.Helper;


public class BravonexXMLStyles : MonoBehaviour {
  public enum Separating { none, use, space }

  public class TextStyle {
    public string Key { get; set; }
    public Color Color { get; set; }
    public Color EffectColor { get; set; }
    public float BorderWidth { get; set; }
    public float ShadowRadius { get; set; }
    public Vector2 ShadowPosition { get; set; }
    public Separating Separating { get; set; }
    /// <summary>
    /// This property is write-only: setting the string maps it to the enum, which lets the object
    /// initializer in Parse convert the attribute directly.
    /// </summary>
    public string SeparatingStr {
      set {
        switch (value) {
          case "none":
            Separating = Separating.none;
            break;
          case "use":
            Separating = Separating.use;
            break;
          case "space":
            Separating = Separating.space;
            break;
          default:
            throw new Exception("Unknown separating " + value);
        }
      }
    }
  }

  public class CharacterStyle {
    public string Key { get; set; }
    public string FontName { get; set; }
    public int Size { get; set; }
    FontStyle style;
    public FontStyle Style { get { return style; } }
    FontEffect effect;
    public FontEffect Effect { get { return effect; } }
    /// <summary>
    /// Like SeparatingStr, these setters parse the string, and the result can be read only through
    /// Style and Effect.
    /// </summary>
    public string StyleStr {
      set {
        style = Utility.ParseStyle(value);
      }
    }
    public string EffectStr {
      set {
        effect = Utility.ParseFontEffect(value);
      }
    }
  }

  public class TextPosition {
    public string Key { get; set; }
    public float? Top { get; set; }
    public float? Left { get; set; }
    public float? Bottom { get; set; }
    public float? Right { get; set; }

    public bool IsValid {
      get {
        // Because ^ binds tighter than &&, this reads (Top xor Bottom) and (Left xor Right). Top
        // 10 with Left 20 is valid, but Top together with Bottom is not.
        return Top.HasValue ^ Bottom.HasValue && Left.HasValue ^ Right.HasValue;
      }
    }

    /// <summary>
    /// Requires IsValid, since a missing Left falls through to Right.Value.
    /// </summary>
    public Vector2 Position(Rect area) {
      Vector2 vec = Vector2.zero;

      // x座標
      if (Left.HasValue) {
        // In an area spanning x 0 to 800, Right 50 gives x 750.
        vec.x = area.xMin + Left.Value;
      } else {
        vec.x = area.xMax - Right.Value;
      }

      // Unityはy座標を反転させるので、反転しておく
      if (Top.HasValue) {
        // In an area (0, 0, 800, 600), Top 30 gives y -30 and Bottom 40 gives -600 + 40 = -560.
        vec.y = -area.yMin - Top.Value;
      } else {
        vec.y = -area.yMax + Bottom.Value;
      }

      return vec;
    }
  }

  public class WindowStyle {
    public string Key { get; set; }
    public Vector2 Position { get; set; }
    public string Image { get; set; }
    public Message Message { get; set; }
    public Speaker Speaker { get; set; }
  }

  public class Message {
    public Vector2 Position { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public float LineHeight { get; set; }
    public IEnumerable<XNode> Template { get; set; }
  }

  public class Speaker {
    public Vector2 Position { get; set; }
    public TextAnchor Anchor { get; set; }
  }

  public class SelectStyle {
    public string Key { get; set; }
    public TextAlignment Align { get; set; }
    public List<Option> Options { get; set; }
  }

  public class Option {
    public Vector2 Position { get; set; }
    public string Background { get; set; }
    public Rect Area { get; set; }
  }

  public class Template {
    public Template(XElement e) {
      // Single throws unless there is exactly one child element named body, and Before and After
      // are the sibling nodes on either side of it.
      var body = (e.Nodes().Single(node => node.NodeType == System.Xml.XmlNodeType.Element && (node as XElement).Name == "body"));
      Before = body.NodesBeforeSelf();
      After = body.NodesAfterSelf();
    }
    public string Key { get; set; }
    public IEnumerable<XNode> Before {
      get;
      set;
    }
    public IEnumerable<XNode> After {
      get;
      set;
    }
  }

  Dictionary<string, TextStyle> textStyles;
  Dictionary<string, CharacterStyle> charStyles;
  Dictionary<string, TextPosition> textPositions;
  Dictionary<string, WindowStyle> windowStyles;
  Dictionary<string, SelectStyle> selectStyles;
  Dictionary<string, Template> templates;

  public void Parse(XDocument doc) {
    var root = doc.Root;
    var tX = from e in root.Elements("text") select new TextStyle {
      Key = e.Attribute("key").Value,
      Color = Utility.GetColor(e.AttributeString("color", "#ffffffff")),
      EffectColor = Utility.GetColor(e.AttributeString("effect_color", "#ffffffff")),
      BorderWidth = e.AttributeFloat("width", 0.0f),
      ShadowRadius = e.AttributeFloat("radius", 0.0f),
      ShadowPosition = new Vector2(e.AttributeFloat("x", 0.0f), e.AttributeFloat("y", 0.0f)),
      SeparatingStr = e.AttributeStrictString("separating", "none")
    };
    // ToDictionary throws on a duplicate key and replaces the dictionary created in Awake.
    textStyles = tX.ToDictionary(s => s.Key);

    var cX = from e in doc.Root.Elements("charset") select new CharacterStyle {
      Key = e.AttributeNNStrictString("key"),
      FontName = e.AttributeNNString("font"),
      Size = e.AttributeInt("size"),
      StyleStr = e.AttributeStrictString("style", "normal"),
      EffectStr = e.AttributeStrictString("effect", "normal")
    };
    charStyles = cX.ToDictionary(s => s.Key);

    var pX = from e in root.Elements("position") select new TextPosition {
      Key = e.AttributeNNStrictString("key"),
      Top = e.AttributeFloat("top", null),
      Left = e.AttributeFloat("left", null),
      Bottom = e.AttributeFloat("bottom", null),
      Right = e.AttributeFloat("right", null)
    };
    textPositions = pX.ToDictionary(p => p.Key);
    // Positions are checked after the dictionary is built, and the loop throws on the first
    // invalid entry it meets.
    var invalid = from pair in textPositions where !pair.Value.IsValid select pair;
    foreach (var i in invalid) {
      throw new Exception("Invalid position statement:" + i.Key);
    }

    var wX = from e in root.Elements("window") select new WindowStyle {
      Key = e.Attribute("key").Value,
      Image = e.AttributeString("image", null),
      // メッセージ
      Message = (from e1 in e.Elements("message") select new Message {
        // When attributes are absent, the message defaults to position 0,0, width 800, height 150
        // and line height 1.0.
        Position = Utility.NormalToWorldScale(new Vector2(e1.AttributeInt("x", 0), e1.AttributeInt("y", 0))),
        // 幅、高さ
        Width = e1.AttributeInt("width", 800),
        Height = e1.AttributeInt("height", 150),
        // 行の高さ
        LineHeight = e1.AttributeFloat("line_height", 1.0f)
      }).Single(), // メッセージは必ずあると想定する
      // スピーカー
      Speaker = (from e1 in e.Elements("speaker") select new Speaker {
        // Speaker x and y have no default, unlike the message position.
        Position = Utility.NormalToWorldScale(new Vector2(e1.AttributeInt("x"), e1.AttributeInt("y"))),
        Anchor = Utility.ParseAnchor(e1.AttributeString("align", "center"))
      }).Single(), // スピーカーは必ずあると想定する
    };
    windowStyles = wX.ToDictionary(s => s.Key);

    // The Template constructor runs before Key is assigned, so a template without a body element
    // throws before its key is read.
    var tmpl = from e in root.Elements("template") 
               select new Template(e) { Key = e.AttributeNNStrictString("key") };
    templates = tmpl.ToDictionary(s => s.Key);
  }

  public TextStyle FindTextStyle(string key) {
    TextStyle style = null;
    textStyles.TryGetValue(key, out style);
    return style;
  }

  public CharacterStyle FindCharStyle(string key) {
    CharacterStyle style = null;
    charStyles.TryGetValue(key, out style);
    return style;
  }

  public TextPosition FindTextPosition(string key) {
    // Only this lookup guards a null key, because Dictionary.TryGetValue throws on null in the
    // other Find methods.
    if (key == null) {
      return null;
    }
    TextPosition position = null;
    textPositions.TryGetValue(key, out position);
    return position;
  }

  public WindowStyle FindWindowStyle(string key) {
    WindowStyle style = null;
    windowStyles.TryGetValue(key, out style);
    return style;
  }

  public SelectStyle FindSelectStyle(string key) {
    SelectStyle style = null;
    selectStyles.TryGetValue(key, out style);
    return style;
  }

  public Template FindTemplate(string key) {
    Template template = null;
    templates.TryGetValue(key, out template);
    return template;
  }

  void Awake() {
    textStyles = new Dictionary<string, TextStyle>();
    charStyles = new Dictionary<string, CharacterStyle>();
    textPositions = new Dictionary<string, TextPosition>();
    windowStyles = new Dictionary<string, WindowStyle>();
    selectStyles = new Dictionary<string, SelectStyle>();
    templates = new Dictionary<string, Template>();
  }
}
