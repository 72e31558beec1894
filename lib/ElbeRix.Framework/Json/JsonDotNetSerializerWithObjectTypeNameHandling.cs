using ElbeRix.Framework.Serialization;
using Newtonsoft.Json;

namespace ElbeRix.Framework.Json
{
    /// <summary>
    /// Json.NET with the type name of every object written ("$type") and used when reading.
    /// </summary>
    public class JsonDotNetSerializerWithObjectTypeNameHandling : JsonDotNetSerializer, ISerializerWithObjectTypeNameHandling
    {
        protected override JsonSerializerSettings Settings => new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects };
    }
}
