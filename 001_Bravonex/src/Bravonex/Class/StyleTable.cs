/*
 * Parses style definitions from an XML element into five keyed tables: text styles, character
 * styles with their rendered fonts, text positions, window layouts and templates. Parse reads each
 * kind of child element in a fixed order and checks keys against everything stored by earlier
 * calls. It throws on duplicates or bad values and leaves entries already added in place. Window
 * coordinates are converted from pixels to world units using the resolution passed in. The Find
 * methods return null for keys that were never parsed.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using System.Linq;
using Bravonex.Lib.RenderedFont;
using Bravonex.Helper;
using System;

namespace Bravonex.Class
{

    public class StyleTable
    {
        /// <summary>
        /// TextStyle.SeparatingStr fills this from the separating attribute and accepts exactly
        /// these three lowercase names.
        /// </summary>
        public enum Separating
        {
            none,
            use,
            space
        }

        public class TextStyle
        {
            public string Key { get; internal set; }
            public Color Color { get; internal set; }
            public Color EffectColor { get; internal set; }
            public Separating Separating { get; internal set; }

            /// <summary>
            /// This is a write-only bridge used by the object initializer in Parse. It maps the
            /// attribute text to Separating and throws on anything else, so a value such as Space
            /// fails during Parse.
            /// </summary>
            internal string SeparatingStr {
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

        public class CharacterStyle
        {
            public string Key { get; internal set; }
            public string FontName { get; internal set; }
            public int Size { get; internal set; }
            /// <summary>
            /// These backing fields are set only through StyleStr and EffectStr, which parse the
            /// attribute text with Utility.
            /// </summary>
            FontStyle style;
            public FontStyle Style { get { return style; } }
            FontEffect effect;
            public FontEffect Effect { get { return effect; } }
            public float BorderWidth { get; internal set; }
            public float ShadowRadius { get; internal set; }
            public Vector2 ShadowPosition { get; internal set; }

            internal string StyleStr {
                set {
                    style = Utility.ParseStyle(value);
                }
            }
            internal string EffectStr {
                set {
                    effect = Utility.ParseFontEffect(value);
                }
            }

            public IRenderedFont Font { get; internal set; }
            /// <summary>
            /// Builds the font from FontName, Size, Style and the value that belongs to the chosen
            /// effect, so all of these must already be set. Parse calls it once the initializer has
            /// run. Here BorderWidth goes only to BorderFont and ShadowRadius only to ShadowFont,
            /// and an effect outside the three cases throws.
            /// </summary>
            internal IRenderedFont CreateFont()
            {
                var font = Resources.Load<Font>(FontName);
                switch (Effect) {
                case FontEffect.normal:
                    return new NormalFont(font, Size, Style);
                case FontEffect.border:
                    return new BorderFont(font, Size, Style, BorderWidth);
                case FontEffect.shadow:
                    return new ShadowFont(font, Size, Style, ShadowRadius);
                default:
                    throw new Exception("Unknown font effect");
                }
            }
        }

        /// <summary>
        /// Anchors a point to one horizontal and one vertical edge of an area, and the offsets left
        /// null mark the edges not used.
        /// </summary>
        public class TextPosition
        {
            public string Key { get; internal set; }
            public float? Top { get; internal set; }
            public float? Left { get; internal set; }
            public float? Bottom { get; internal set; }
            public float? Right { get; internal set; }

            public bool IsValid {
                get {
                    // Exclusive or requires exactly one of Top or Bottom and exactly one of Left
                    // or Right. Top=10 with Left=5 is valid, while having both Top and Bottom set,
                    // or neither, is not.
                    return (Top.HasValue ^ Bottom.HasValue) && (Left.HasValue ^ Right.HasValue);
                }
            }

            /// <summary>
            /// Requires IsValid: if neither Left nor Right is set, Right.Value throws
            /// InvalidOperationException, and Bottom behaves the same way. Horizontal offsets run
            /// inward from the chosen edge, so with xMin=0 and xMax=800, Right=50 gives x=750. The
            /// vertical result is negated, so with yMin=100 and yMax=400, Top=20 gives y=-120 and
            /// Bottom=30 gives y=-370.
            /// </summary>
            public Vector2 Position(Rect area)
            {
                var p = Vector2.zero;
                if (Left.HasValue) {
                    p.x = area.xMin + Left.Value;
                }else {
                    p.x = area.xMax - Right.Value;
                }
                if (Top.HasValue) {
                    p.y = -area.yMin - Top.Value;
                }else {
                    p.y = -area.yMax + Bottom.Value;
                }
                return p;
            }
        }


        public class WindowStyle
        {
            public string Key { get; internal set; }
            public Vector2 Position { get; internal set; }
            public string Image { get; internal set; }
            public Message Message { get; internal set; }
            public Speaker Speaker { get; internal set; }
        }

        public class Message
        {
            public Vector2 Position { get; internal set; }
            public int Width { get; internal set; }
            public int Height { get; internal set; }
            public float LineHeight { get; internal set; }

            public IEnumerable<XNode> Template { get; internal set; }

        }

        public class Speaker
        {
            public Vector2 Position { get; internal set; }
            public TextAnchor Anchor { get; internal set; }
        }

        public class Template
        {
            public string Key { get; internal set; }
            public IEnumerable<XNode> Before { get; internal set; }
            public IEnumerable<XNode> After { get; internal set; }

            /// <summary>
            /// The element must contain exactly one direct body child element, otherwise Single
            /// throws. Before and After are the sibling nodes on each side of it, enumerated lazily
            /// from the tree. Key is assigned afterwards by the caller's initializer.
            /// </summary>
            public Template(XElement e)
            {
                var body = (from node in e.Nodes()
                            where node.NodeType == System.Xml.XmlNodeType.Element && (node as XElement).Name == "body"
                            select node).Single();
                Before = body.NodesBeforeSelf();
                After  = body.NodesAfterSelf();
            }

        }

        Dictionary<string, TextStyle> textStyles;
        Dictionary<string, CharacterStyle> charStyles;
        Dictionary<string, TextPosition> textPositions;
        Dictionary<string, WindowStyle> windowStyles;
        Dictionary<string, Template> templates;

        public StyleTable()
        {
            textStyles     = new Dictionary<string, TextStyle>();
            charStyles     = new Dictionary<string, CharacterStyle>();
            textPositions  = new Dictionary<string, TextPosition>();
            windowStyles   = new Dictionary<string, WindowStyle>();
            templates      = new Dictionary<string, Template>();
        }

        /// <summary>
        /// Sections are read in the order text, charset, position, window, template. Each query is
        /// enumerated once by its foreach, so an exception part way through leaves the earlier
        /// sections, and the earlier entries of the same section, stored.
        /// </summary>
        public void Parse(XElement root, Vector2 resolution)
        {
            var ts =  from e in root.Elements("text")
                      select new TextStyle {
                          // Attribute returns null when key is missing, so a missing key throws
                          // NullReferenceException here rather than a descriptive error.
                          Key = e.Attribute("key").Value,
                          Color = Utility.GetColor(e.AttributeString("color", "#ffffffff")),
                          EffectColor = Utility.GetColor(e.AttributeString("effect_color", "#ffffffff")),
                          SeparatingStr = e.AttributeStrictString("separating", "none"),
                      };
            // Keys are checked against entries from earlier Parse calls as well, so the same key
            // in two style documents throws.
            foreach (var t in ts) {
                if (textStyles.ContainsKey(t.Key)) {
                    throw new Exception("Key:" + t.Key + " of the text style is already defined.");
                }
                textStyles.Add(t.Key, t);
            }
            var cs = from e in root.Elements("charset")
                     select new CharacterStyle {
                         Key = e.AttributeNNStrictString("key"),
                         FontName = e.AttributeNNString("font"),
                         Size = e.AttributeInt("size"),
                         BorderWidth = e.AttributeFloat("width", 0f),
                         ShadowRadius = e.AttributeFloat("radius", 0f),
                         ShadowPosition = new Vector2(e.AttributeFloat("shadowx", 0f), e.AttributeFloat("shadowy", 0f)),
                         StyleStr = e.AttributeStrictString("style", "normal"),
                         EffectStr = e.AttributeStrictString("effect", "normal"),
                     };
            foreach (var c in cs) {
                if (charStyles.ContainsKey(c.Key)) {
                    throw new Exception("Key:" + c.Key + " of the character style is already defined.");
                }
                // The font is created only after the duplicate check passes, so a repeated key
                // loads no font resource.
                c.Font = c.CreateFont();
                charStyles.Add(c.Key, c);
            }
            var tps = from e in root.Elements("position")
                      select new TextPosition {
                          Key = e.AttributeNNStrictString("key"),
                          Top = e.AttributeFloat("top", (float?)null),
                          Left = e.AttributeFloat("left", (float?)null),
                          Bottom = e.AttributeFloat("bottom", (float?)null),
                          Right = e.AttributeFloat("right", (float?)null)
                      };
            foreach (var p in tps) {
                if (textPositions.ContainsKey(p.Key)) {
                    throw new Exception("Key:" + p.Key + " of the text position is already defined.");
                }
                // This rejects a position with a missing or doubled edge here, so
                // TextPosition.Position never receives one from this table.
                if (!p.IsValid) {
                    throw new Exception("Invalid position syntax:" + p.Key);
                }
                textPositions.Add(p.Key, p);
            }

            // Converts a pixel position measured from the top-left corner into world units centred
            // on the screen, with y pointing up. With resolution 1280x720, (640,360) maps to
            // (0,0), and (0,0) maps to (-640, 360) divided by Utility.PixelsToUnits.
            Func<Vector2, Vector2> NormalToWorldLocation = (position) =>
            {
                var world = (position - (resolution * 0.5f)) / Utility.PixelsToUnits;
                world.y = -world.y;
                return world;
            };

            // Each window needs exactly one message child and one speaker child, and Single throws
            // InvalidOperationException for none or several. The window position goes through
            // NormalToWorldLocation, while message and speaker positions go through
            // Utility.NormalToWorldScale with no centre offset subtracted here.
            var ws = from e in root.Elements("window")
                     select new WindowStyle {
                         // A missing key attribute throws NullReferenceException here, the same as
                         // for text styles.
                         Key = e.Attribute("key").Value,
                         Position = NormalToWorldLocation((new Vector2(e.AttributeInt("x"), e.AttributeInt("y")))),
                         Image = e.AttributeString("image"),
                         Message = (from e1 in e.Elements("message")
                                    select new Message {
                             // Missing message attributes fall back to offset (0,0), an 800 by 150
                             // box and a line height of 1.0.
                             Position = Utility.NormalToWorldScale(new Vector2(e1.AttributeInt("x", 0), e1.AttributeInt("y", 0))),
                             Width = e1.AttributeInt("width", 800),
                             Height = e1.AttributeInt("height", 150),
                             LineHeight = e1.AttributeFloat("line_height", 1.0f)
                         }).Single(),
                         Speaker = (from e1 in e.Elements("speaker")
                                    select new Speaker {
                             // Alignment falls back to center when the align attribute is absent.
                             Position = Utility.NormalToWorldScale(new Vector2(e1.AttributeInt("x"), e1.AttributeInt("y"))),
                             Anchor = Utility.ParseAnchor(e1.AttributeString("align", "center"))
                         }).Single()
                     };
            foreach (var w in ws) {
                if (windowStyles.ContainsKey(w.Key)) {
                    throw new Exception("Key:" + w.Key + " of the window style is already defined.");
                }
                windowStyles.Add(w.Key, w);
            }
            var temps = from e in root.Elements("template")
                        select new Template(e) {
                            // Key is set after the constructor has split the element around its
                            // body child.
                            Key = e.AttributeNNStrictString("key")
                        };
            foreach (var temp in temps) {
                if (templates.ContainsKey(temp.Key)) {
                    throw new Exception("Key:" + temp.Key + " of the template style is already defined.");
                }
                templates.Add(temp.Key, temp);
            }
        }

        public TextStyle FindTextStyle(string key)
        {
            // Dictionary lookups throw ArgumentNullException on a null key, and of the Find
            // methods only FindTextPosition guards against that.
            TextStyle s; textStyles.TryGetValue(key, out s);
            return s;
        }
        public CharacterStyle FindCharStyle(string key)
        {
            CharacterStyle s; charStyles.TryGetValue(key, out s);
            return s;
        }
        public TextPosition FindTextPosition(string key)
        {
            // A null key returns null here instead of reaching the dictionary.
            if (key == null) {
                return null;
            }
            else {
                TextPosition s; textPositions.TryGetValue(key, out s);
                return s;
            }
        }
        public WindowStyle FindWindowStyle(string key)
        {
            WindowStyle s; windowStyles.TryGetValue(key, out s);
            return s;
        }
        public Template FindTemplate(string key)
        {
            Template t; templates.TryGetValue(key, out t);
            return t;
        }
    }
}
