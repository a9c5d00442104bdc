/*
 * One node of a scenario's path. It holds a script id, an optional terminal point, the selected
 * option index (-1 means none), whether it holds the scenario's initial save, and its saves. Write
 * and the XML constructor round-trip all of these. The Step procedure is kept only in memory and
 * is neither written nor cloned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Scenario;

namespace Bravonex.Record
{
    /// <summary>
    /// Node of scenario tree.
    /// </summary>
    public class Script
    {
        private string id;
        private Point terminal;
        private int selectedOption;
        private bool hasInitial;
        private List<Save> saves;
        private StepProcedure<IContent> step;

        public Script(string id)
        {
            this.id = id;
            saves = new List<Save>();
            selectedOption = -1;
            hasInitial = false;
        }

        public Script(XElement e)
        {
            id = e.AttributeNNString("id");
            // A null terminal is written as isTerminal="true" instead of point attributes, so the
            // point is read only when that flag is absent or false.
            if (!e.AttributeBool("isTerminal", false))
                terminal = new Point(e);
            // A missing select attribute means -1, which matches Write, since Write omits the
            // attribute for any negative value.
            selectedOption = e.AttributeInt("select", -1);
            hasInitial = e.AttributeBool("hasInitial");
            saves = e.Elements(typeof(Save).Name).Select(e1 => new Save(e1)).ToList();
        }

        public string Id { get { return id; } }
        public Point Terminal { get { return terminal; } set { terminal = value; } }
        public int SelectedOption { get { return selectedOption; } set { selectedOption = value; } }
        public bool HasInitial { get { return hasInitial; } set { hasInitial = value; } }
        public List<Save> Saves { get { return saves; } set { saves = value; } }
        public StepProcedure<IContent> Step { get { return step; } set { step = value; } }

        public Script Clone()
        {
            return new Script(Id)
            {
                Terminal = terminal != null ? terminal.Clone() : null,
                SelectedOption = selectedOption,
                HasInitial = hasInitial,
                Saves = saves.Select(save => save.Clone()).ToList()
            };
        }

        public XElement Write()
        {
            return new XElement(typeof(Script).Name,
                new XAttribute("id", id), terminal != null ? terminal.Write() : new XAttribute[] { new XAttribute("isTerminal", true) },
                selectedOption >= 0 ? new XAttribute("select", selectedOption) : null,
                new XAttribute("hasInitial", hasInitial),
                saves.Select(save => save.Write()));
        }
    }
}
