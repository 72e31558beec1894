/*
 * Serializes objects to JSON text or UTF-8 streams and reads them back with Json.NET. Every method
 * takes its options from the overridable Settings property, so a subclass changes the whole format
 * by overriding that one member.
 */
using System.IO;
using System.Text;
using ElbeRix.Framework.Serialization;
using Newtonsoft.Json;

namespace ElbeRix.Framework.Json
{
    /// <summary>
    /// JSON through Json.NET; property names are written as the classes spell them and read without
    /// regard to case.
    /// </summary>
    public class JsonDotNetSerializer : ISerializer
    {
        /// <summary>
        /// A fresh settings object is built on each access, so callers never share or change one
        /// instance.
        /// </summary>
        protected virtual JsonSerializerSettings Settings => new JsonSerializerSettings();

        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        public void Serialize(object value, Stream target)
        {
            // UTF-8 without a byte order mark; leaveOpen keeps the caller's stream open after the
            // writer flushes and is disposed.
            using (var writer = new StreamWriter(target, new UTF8Encoding(false), 4096, true))
            {
                JsonSerializer.Create(Settings).Serialize(writer, value);
            }
        }

        public T Deserialize<T>(string text)
        {
            return JsonConvert.DeserializeObject<T>(text, Settings);
        }

        public T Deserialize<T>(TextReader reader)
        {
            using (var json = new JsonTextReader(reader))
            {
                return JsonSerializer.Create(Settings).Deserialize<T>(json);
            }
        }

        public T Deserialize<T>(Stream source)
        {
            // Honours a byte order mark if one is present, and leaveOpen keeps the caller's stream
            // open after reading.
            return Deserialize<T>(new StreamReader(source, Encoding.UTF8, true, 4096, true));
        }
    }
}
