/*
 * Records the scripts visited in one scenario as an ordered list used like a stack: AddNode
 * pushes, PopNode drops the last, and the first and last nodes can be read directly. A new record
 * starts from one save, whose point supplies the scenario and script ids, and that first script is
 * flagged as holding the initial state. Write and the XML constructor round-trip the id and the
 * scripts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Scenario;

namespace Bravonex.Record
{
    public class Scenario
    {
        private string id;
        private List<Script> scripts;

        private Scenario() { }

        public Scenario(Save initialState)
        {
            id = initialState.Point.ScenarioId;
            var node = new Script(initialState.Point.ScriptId);
            node.Saves.Add(initialState);
            node.HasInitial = true;
            scripts = new List<Script>();
            scripts.Add(node);
        }

        public Scenario(XElement e)
        {
            id = e.AttributeNNString("id");
            scripts = e.Elements().Select(e1 => new Script(e1)).ToList();
        }

        public string Id { get { return id; } }

        public IEnumerable<Script> Scripts { get { return scripts; } }

        /// <summary>
        /// The private parameterless constructor lets Clone set the fields directly and skip the
        /// initial-save setup.
        /// </summary>
        public Scenario Clone()
        {
            return new Scenario
            {
                id = id,
                scripts = scripts.Select(node => node.Clone()).ToList()
            };
        }

        public XElement Write()
        {
            return new XElement(typeof(Scenario).Name, new XAttribute("id", id),
                scripts.Select(node => node.Write()));
        }

        public void AddNode(Script node)
        {
            scripts.Add(node);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when no scripts remain, because the index becomes -1.
        /// </summary>
        public void PopNode()
        {
            scripts.RemoveAt(scripts.Count - 1);
        }

        public Script FirstNode
        {
            get { return scripts.First(); }
        }

        public Script Node(int index)
        {
            return scripts[index];
        }

        public Script LastNode
        {
            get { return scripts.Last(); }
        }

        public int NodesCount
        {
            get { return scripts.Count; }
        }
    }
}
