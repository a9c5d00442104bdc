/*
 * Holds one sprite's saved look: its name, sorting index, origin, an optional image element, and
 * three keyed tables of positions, scales and blend colours. Write and the XML constructor convert
 * all of it to and from one element; each table entry becomes a child with a key attribute, and
 * colours are written as a code string. Add methods overwrite an existing key, and the
 * one-argument forms use the ActionVariables default name. WriteTo replays every entry into an
 * action-variables object. The parent layer and the foldout flag are never written or cloned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Bravonex;
using Bravonex.Scenario;
using Bravonex.Helper;

namespace Bravonex.Record
{
    public class Sprite
    {
        private Layer parent;
        private string name;
        private XElement image;
        private Vector2 origin;
        private int sortingIndex;
        private Dictionary<string, Vector2> positions;
        private Dictionary<string, Vector2> scales;
        private Dictionary<string, Color> blends;

        /// <summary>
        /// This flag is public and not saved, so it starts true after loading and after cloning.
        /// </summary>
        public bool foldout = true;

        public Sprite(string name, int index)
        {
            this.name = name;
            this.sortingIndex = index;
            
            positions = new Dictionary<string, Vector2>();
            scales = new Dictionary<string, Vector2>();
            blends = new Dictionary<string, Color>();
        }

        public Sprite(XElement e)
        {
            name = e.AttributeNNStrictString("name");
            sortingIndex = e.AttributeInt("index");
            origin = new Vector2(e.AttributeFloat("x"), e.AttributeFloat("y"));
            var image = e.Element("image");
            if (image != null)
                this.image = image.Elements().SingleOrDefault();
            // ToDictionary throws on a repeated key, so each position, scale or blend key may
            // appear only once per sprite.
            positions = e.Elements("position").ToDictionary(e1 => e1.AttributeNNStrictString("key"),
                e1 => new Vector2(e1.AttributeFloat("x"), e1.AttributeFloat("y")));
            scales = e.Elements("scale").ToDictionary(e1 => e1.AttributeNNStrictString("key"),
                e1 => new Vector2(e1.AttributeFloat("x"), e1.AttributeFloat("y")));
            blends = e.Elements("blend").ToDictionary(e1 => e1.AttributeNNStrictString("key"),
                e1 =>
                {
                    Color c;
                    // A colour that fails to parse stops the whole load with an exception.
                    if (!e1.AttributeNNString("color").TryParse(out c)) throw new Exception();
                    return c;
                });
        }

        public System.Xml.Linq.XElement Write()
        {
            var e = new XElement(typeof(Sprite).Name,
                new XAttribute("name", name),
                new XAttribute("index", sortingIndex),
                new XAttribute("x", origin.x),
                new XAttribute("y", origin.y)
                );
            // The wrapper keeps the image's own element name intact inside the fixed "image" tag
            // that the reader looks for.
            if (image != null)
                e.Add(new XElement("image", image));
            e.Add(positions.Select(pair => new XElement("position",
                new XAttribute("key", pair.Key),
                new XAttribute("x", pair.Value.x),
                new XAttribute("y", pair.Value.y)
                )));
            e.Add(scales.Select(pair => new XElement("scale",
                new XAttribute("key", pair.Key),
                new XAttribute("x", pair.Value.x),
                new XAttribute("y", pair.Value.y)
                )));
            e.Add(blends.Select(pair => new XElement("blend",
                new XAttribute("key", pair.Key),
                new XAttribute("color", pair.Value.ToCode())
                )));
            return e;
        }

        public Sprite Clone()
        {
            // Clone goes through the public setters and Add methods and deep-copies the image.
            // Vector2 and Color are structs, so the copied tables share no values with this
            // sprite.
            var c = new Sprite(name, sortingIndex);
            c.Origin = Origin;
            if (Image != null)
                c.Image = new XElement(Image);
            foreach (var pair in positions)
                c.AddPosition(pair.Key, pair.Value);
            foreach (var pair in scales)
                c.AddScale(pair.Key, pair.Value);
            foreach (var pair in blends)
                c.AddBlend(pair.Key, pair.Value);
            return c;
        }

        public Layer Parent { get { return parent; } set { parent = value; } }
        public string Name { get { return name; } }
        public XElement Image { get { return image; } set { image = value; } }
        public Vector2 Origin { get { return origin; } set { origin = value; } }
        public int SortingIndex { get { return sortingIndex; } set { sortingIndex = value; } }
        public Dictionary<string, Vector2> Positions { get { return positions; } }
        public Dictionary<string, Vector2> Scales { get { return scales; } }
        public Dictionary<string, Color> Blends { get { return blends; } }

        /// <summary>
        /// Returns null rather than a zero vector when the key is missing, so callers can tell an
        /// absent entry from a zero one.
        /// </summary>
        public Vector2? Position(string name)
        {
            Vector2 v;
            if (positions.TryGetValue(name, out v))
                return v;
            return null;
        }
        public void AddPosition(Vector2 position) { AddPosition(ActionVariables.DefaultName, position); }
        public void AddPosition(string name, Vector2 position)
        {
            // Adding twice under one name keeps only the last value; the scale and blend forms
            // below behave the same way.
            if (positions.ContainsKey(name))
                positions[name] = position;
            else
                positions.Add(name, position);
        }
        public void RemovePosition(string name) { positions.Remove(name); }

        public Vector2? Scale(string name)
        {
            Vector2 v;
            if (scales.TryGetValue(name, out v))
                return v;
            return null;
        }
        public void AddScale(Vector2 scale) { AddScale(ActionVariables.DefaultName, scale); }
        public void AddScale(string name, Vector2 scale)
        {
            if (scales.ContainsKey(name))
                scales[name] = scale;
            else
                scales.Add(name, scale);
        }
        public void RemoveScale(string name) { scales.Remove(name); }

        public Color? Blend(string name)
        {
            Color v;
            if (blends.TryGetValue(name, out v))
                return v;
            return null;
        }
        public void AddBlend(Color col) { AddBlend(ActionVariables.DefaultName, col); }
        public void AddBlend(string name, Color col)
        {
            if (blends.ContainsKey(name))
                blends[name] = col;
            else
                blends.Add(name, col);
        }
        public void RemoveBlend(string name) { blends.Remove(name); }

        /// <summary>
        /// For each stored entry, this adds a slot with the same key to the variables object and
        /// calls Call on what that returns, passing the stored value. Positions are applied first,
        /// then scales, then blends.
        /// </summary>
        public void WriteTo(ActionVariables variable)
        {
            Vector2 current;
            Color currentColor;
            foreach (var pair in positions)
                variable.AddPosition(pair.Key, out current).Call(pair.Value);
            foreach (var pair in scales)
                variable.AddScale(pair.Key, out current).Call(pair.Value);
            foreach (var pair in blends)
                variable.AddBlend(pair.Key, out currentColor).Call(pair.Value);
        }
    }
}
