using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeRix.Framework.Json.BackwordCompatibility
{
    /// <summary>
    /// JSON for versioned objects. Reading text of a versioned type whose stored Version is lower
    /// than a new instance's goes through that instance's GetFromPreviousVersion.
    /// </summary>
    public static class BcSerializer
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            var token = JToken.Parse(json);
            if (token is JObject jObject && typeof(IBcSerializable).IsAssignableFrom(typeof(T))
                && !typeof(T).IsAbstract && typeof(T).GetConstructor(Type.EmptyTypes) != null)
            {
                var current = (IBcSerializable)Activator.CreateInstance(typeof(T));
                var stored = new BcJObject(jObject);
                if (stored.Version < current.Version)
                    return (T)current.GetFromPreviousVersion(stored);
            }
            return token.ToObject<T>();
        }
    }
}
