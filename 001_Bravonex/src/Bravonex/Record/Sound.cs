/*
 * Describes one sound by name, source, player type, volume and loop range, and round-trips it
 * through an XML element with one attribute for each. Loop start defaults to 0 and loop end to -1,
 * both in the short constructor and when an attribute is missing. Only Volume can change after
 * construction.
 */
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;

namespace Bravonex.Record
{
    public class Sound
    {
        private string name;
        private string src;
        private BravonexSoundPlayer.Type type;
        private float volume;
        private float loopStart;
        private float loopEnd;

        public Sound(string name, string src, BravonexSoundPlayer.Type type, float volume)
        {
            this.name = name;
            this.src = src;
            this.type = type;
            this.volume = volume;
            loopStart = 0;
            loopEnd = -1;
        }

        public Sound(string name, string src, BravonexSoundPlayer.Type type, float volume, float loopStart, float loopEnd)
        {
            this.name = name;
            this.src = src;
            this.type = type;
            this.volume = volume;
            this.loopStart = loopStart;
            this.loopEnd = loopEnd;
        }

        /// <summary>
        /// Name is read with the strict accessor, and volume falls back to 1 and the loop bounds to
        /// 0 and -1 when their attributes are absent. The type is stored as its integer value, so
        /// reordering the enum would change what saved data reads back as.
        /// </summary>
        public Sound(XElement e)
        {
            name = e.AttributeNNStrictString("name");
            src = e.AttributeNNString("src");
            type = (BravonexSoundPlayer.Type)e.AttributeInt("type");
            volume = e.AttributeFloat("volume", 1.0f);
            loopStart = e.AttributeFloat("loop_start", 0.0f);
            loopEnd = e.AttributeFloat("loop_end", -1.0f);
        }

        public string Name { get { return name; } }
        public string Src { get { return src; } }
        public BravonexSoundPlayer.Type Type { get { return type; } }
        public float Volume { get { return volume; } set { volume = value; } }
        public float LoopStart { get { return loopStart; } }
        public float LoopEnd { get { return loopEnd; } }

        public Sound Clone()
        {
            return new Sound(name, src, type, volume, loopStart, loopEnd);
        }

        public XElement Write()
        {
            return new XElement(typeof(Sound).Name,
                new XAttribute("name", name),
                new XAttribute("src", src),
                new XAttribute("type", (int)type),
                new XAttribute("volume", volume),
                new XAttribute("loop_start", loopStart),
                new XAttribute("loop_end", loopEnd)
            );
        }
    }
}
