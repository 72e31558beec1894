using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ElbeRix.Framework.DotNet
{
    /// <summary>
    /// One cached XmlSerializer per type (building a serializer is expensive), with plain
    /// read and write helpers over readers, writers and streams.
    /// </summary>
    public static class XmlSerializerFactory<T>
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(T));

        public static XmlSerializer Serializer
        {
            get { return serializer; }
        }

        public static void Serialize(TextWriter writer, T value)
        {
            serializer.Serialize(writer, value);
        }

        public static void Serialize(Stream stream, T value)
        {
            serializer.Serialize(stream, value);
        }

        public static T Deserialize(TextReader reader)
        {
            return (T)serializer.Deserialize(reader);
        }

        public static T Deserialize(Stream stream)
        {
            return (T)serializer.Deserialize(stream);
        }

        public static T Deserialize(XmlReader reader)
        {
            return (T)serializer.Deserialize(reader);
        }
    }
}
