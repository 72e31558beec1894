/*
 * Wraps one Json.NET serializer with the given converter registered, so trinkets anywhere in a
 * serialized object graph go through it.
 */
using System.IO;
using Newtonsoft.Json;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// JSON serialization of trinkets and dictionaries of trinkets, through a trinket converter.
    /// </summary>
    public class JsonTrinketSerializer
    {
        private readonly JsonSerializer serializer;

        public JsonTrinketSerializer(JsonConverter trinketConverter)
        {
            serializer = new JsonSerializer();
            serializer.Converters.Add(trinketConverter);
        }

        public void Serialize(object value, TextWriter writer)
        {
            serializer.Serialize(writer, value);
        }

        public T Deserialize<T>(TextReader reader)
        {
            // Disposing the JSON reader also closes the given text reader under Json.NET's default
            // settings.
            using (var jsonReader = new JsonTextReader(reader))
            {
                return serializer.Deserialize<T>(jsonReader);
            }
        }
    }
}
