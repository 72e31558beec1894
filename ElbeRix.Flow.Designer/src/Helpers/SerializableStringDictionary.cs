/*
 * Makes a StringDictionary XML-serializable by writing each entry as a Pair element with Name and
 * Value attributes, and reading such elements back into the dictionary.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ElbeRix.Flow.Designer.Helpers
{
    /// <summary>
    /// SerializableStringDictionary
    /// Derives from standard StringDictionary, but supports serialization by implementing the <see cref="IXmlSerializable"/> interface.
    /// </summary>
    public class SerializableStringDictionary : StringDictionary, IXmlSerializable
    {
        /// <summary>
        /// IXmlSerializable expects null here when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Reads until the end element that closes the wrapper element, whatever its name.
            if (reader.IsEmptyElement)
            {
                // An empty wrapper has no content and no end element, so reading on would consume
                // the following XML.
                return;
            }
            // The loop stops at the end element at this depth, which closes the wrapper.
            int wrapperDepth = reader.Depth;
            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Depth != wrapperDepth))
            {
                var dictionaryKey = reader["Name"];
                if (null == dictionaryKey)
                {
                    // Any node read inside the wrapper that has no Name attribute ends reading
                    // with a FormatException.
                    throw new FormatException();
                }
                var dictionaryValue = reader["Value"];
                // A repeated Name overwrites the earlier value.
                this[dictionaryKey] = dictionaryValue;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (System.Collections.DictionaryEntry entry in this)
            {
                writer.WriteStartElement("Pair");
                // StringDictionary stores keys in lowercase, so names are written lowercased.
                writer.WriteAttributeString("Name", (string)entry.Key);
                writer.WriteAttributeString("Value", (string)entry.Value);
                writer.WriteEndElement();
            }
        }
    }
}
