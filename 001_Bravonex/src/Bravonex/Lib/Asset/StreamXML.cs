using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Bravonex.Lib.Asset {
	/// <summary>
	/// AssetBundle用 ストリーミングXMLパーサです。
	/// </summary>
	public class StreamXML : IEnumerable<XElement>, IStreamXML{
        /// <summary>
        /// ストリーム
        /// </summary>
        private MemoryStream stream;

		/// <summary>
		/// XMLリーダ
		/// </summary>
		private XmlReader reader;

		/// <summary>
		/// シーケンス終了フラグ
		/// </summary>
		private bool hasNext;

        /// <summary>
        /// Byte length of the buffer given to the constructor, not the size of any parsed element.
        /// </summary>
        private long size;

        public StreamXML(byte[] data) {
            this.stream = new MemoryStream(data);
            XmlReaderSettings settings = new XmlReaderSettings();
            this.reader = XmlReader.Create(stream, settings);

            this.size = data.Length;

            // Advances to the first element, normally the document root, so enumeration starts
            // inside it rather than yielding the root as one element.
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element) {
                    break;
                }
            }
        }

		/// <summary>
		/// 列挙子を取得します。
		/// </summary>
		/// <returns>列挙子</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator(){
			return GetEnumerator();
		}

        public long Size {
            get {
                return size;
            }
        }

		/// <summary>
		/// 列挙子を取得します。
		/// </summary>
		/// <returns>列挙子</returns>
		public IEnumerator<XElement> GetEnumerator(){
			// Each enumeration reads from the start with a reader of its own, since the asset cache
			// hands this one object to every script that loads the file. Then steps past the root
			// start tag.
			var reader = XmlReader.Create(new MemoryStream(stream.ToArray()), new XmlReaderSettings());
			while (reader.Read() && reader.NodeType != XmlNodeType.Element) { }
			reader.Read();
			while (!reader.EOF) {
				if (reader.NodeType == XmlNodeType.Element) {
					// ReadFrom consumes the whole element and leaves the reader on the next node,
					// so there is no extra Read here. Each child of the root is yielded one at a
					// time.
					yield return XNode.ReadFrom(reader) as XElement;
				} else {
					reader.Read();
				}
			}
		}
	}

}
