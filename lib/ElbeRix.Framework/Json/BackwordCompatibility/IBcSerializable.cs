namespace ElbeRix.Framework.Json.BackwordCompatibility
{
    /// <summary>
    /// An object stored as JSON with a format version; text of an older version is turned into
    /// the current form by GetFromPreviousVersion.
    /// </summary>
    public interface IBcSerializable
    {
        int Version { get; set; }

        IBcSerializable GetFromPreviousVersion(BcJObject jObject);
    }
}
