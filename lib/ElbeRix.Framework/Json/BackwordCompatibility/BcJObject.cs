using Newtonsoft.Json.Linq;

namespace ElbeRix.Framework.Json.BackwordCompatibility
{
    /// <summary>
    /// Stored JSON of an older version, handed to GetFromPreviousVersion.
    /// </summary>
    public class BcJObject
    {
        public BcJObject(JObject jObject)
        {
            JObject = jObject;
        }

        public JObject JObject { get; }

        /// <summary>
        /// The stored "Version"; 0 when the text has none.
        /// </summary>
        public int Version => (int?)JObject["Version"] ?? 0;
    }
}
