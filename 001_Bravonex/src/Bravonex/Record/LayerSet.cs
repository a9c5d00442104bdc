/*
 * Holds a list of layers tagged with one of three set kinds and converts it to and from XML. A
 * "type" attribute names the kind, and each child element is one layer. Layer names act as keys:
 * Add refuses a duplicate, and Find and Remove treat a null name as the main layer name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bravonex.Helper;

namespace Bravonex.Record
{
    public class LayerSet
    {
        public enum Type { mainLayerSet, windowLayerSet, other }

        private Type type;
        private List<Layer> layers;

        public LayerSet(Type type)
        {
            this.type = type;
            layers = new List<Layer>();
        }

        /// <summary>
        /// Any failure to parse the required "type" attribute, including an unknown kind, is turned
        /// into a generic invalid-save-data exception.
        /// </summary>
        public LayerSet(XElement e)
        {
            try
            {
                type = (Type)System.Enum.Parse(typeof(Type), e.AttributeNNStrictString("type"));
            }
            catch
            {
                type = Type.other;
                throw new System.Exception("This is invalid save data.");
            }
            layers = e.Elements().Select(e1 => new Layer(e1)).ToList();
        }

        public Type LayerSetType { get { return type; } }

        public LayerSet Clone()
        {
            var clone = new LayerSet(type);
            foreach (var layer in layers)
                clone.layers.Add(layer.Clone());
            return clone;
        }

        public XElement Write()
        {
            // Sets of kind other are not saved; the caller gets null instead of an element.
            if (type == Type.other)
                return null;
            return new XElement(typeof(LayerSet).Name, new XAttribute("type", System.Enum.GetName(typeof(Type), type)),
                layers.Select(layer => layer.Write()));
        }

        /// <summary>
        /// Returns the live list, so anything added through it skips the duplicate-name check in
        /// Add.
        /// </summary>
        public List<Layer> List()
        {
            return layers;
        }

        public Layer Find(string name)
        {
            name = name == null ? Utility.MainLayerName : name;
            return layers.FirstOrDefault(ls => ls.Name == name);
        }

        public bool Add(string name)
        {
            return Add(new Layer(name));
        }

        public bool Add(Layer layer)
        {
            if (layers.Count(ly => ly.Name == layer.Name) > 0)
                return false;
            layers.Add(layer);
            return true;
        }

        public void Remove(string name)
        {
            name = name == null ? Utility.MainLayerName : name;
            layers.RemoveAll(ly => ly.Name == name);
        }
    }
}
