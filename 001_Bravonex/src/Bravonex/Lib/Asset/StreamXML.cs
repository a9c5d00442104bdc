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
			// Steps past the root start tag. The reader is shared, so a second enumeration
			// continues where the first stopped instead of restarting.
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
