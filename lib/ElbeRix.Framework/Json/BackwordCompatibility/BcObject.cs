namespace ElbeRix.Framework.Json.BackwordCompatibility
{
    /// <summary>
    /// Base of versioned JSON objects: a new instance carries the current Version.
    /// </summary>
    public abstract class BcObject : IBcSerializable
    {
        public int Version { get; set; }

        public abstract IBcSerializable GetFromPreviousVersion(BcJObject jObject);
    }
}
