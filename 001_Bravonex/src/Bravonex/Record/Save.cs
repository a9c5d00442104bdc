/*
 * Pairs a play position with a state snapshot held as XML, and Parse builds a new State from that
 * XML on each call.
 */
using System.Xml.Linq;

namespace Bravonex.Record
{
    public class Save
    {
        private Point point;
        private XElement stateXml;

        public Save(Point point, State state)
        {
            this.point = point;
            stateXml = new XElement(typeof(Save).Name, point.Write(), state.Write());
        }

        public Save(XElement e)
        {
            point = new Point(e);
            stateXml = e;
        }

        public Point Point { get { return point; } }

        public Save Clone()
        {
            // Deep-copies the element and reads the point again from the copy.
            return new Save(new XElement(stateXml));
        }

        public XElement Write()
        {
            return stateXml;
        }

        public State Parse()
        {
            return new State(stateXml);
        }
    }
}
