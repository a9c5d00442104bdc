/*
 * Identifies a position in play by scenario id, script id and content index, and stores it as
 * three bare attributes that Save and Script attach to their own XML elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Bravonex.Helper;

namespace Bravonex.Record
{
    public class Point
    {
        private string scenarioId;
        private string scriptId;
        private int contentId;

        public Point(string scenarioId, string scriptId, int contentId)
        {
            this.scenarioId = scenarioId;
            this.scriptId = scriptId;
            this.contentId = contentId;
        }

        /// <summary>
        /// Reads the attributes from the given element itself rather than from a child, to match
        /// Write, which returns bare attributes for the caller's element.
        /// </summary>
        public Point(XElement e)
        {
            scenarioId = e.AttributeNNString("scenarioId");
            scriptId = e.AttributeNNString("scriptId");
            contentId = e.AttributeInt("contentId");
        }

        public string ScenarioId { get { return scenarioId; } }
        public string ScriptId { get { return scriptId; } }
        public int ContentId { get { return contentId; } }

        public Point Clone()
        {
            return new Point(scenarioId, scriptId, contentId);
        }

        public IEnumerable<XAttribute> Write()
        {
            return new XAttribute[] {
                new XAttribute("scenarioId", scenarioId),
                new XAttribute("scriptId", scriptId),
                new XAttribute("contentId", contentId) };
        }
    }
}
