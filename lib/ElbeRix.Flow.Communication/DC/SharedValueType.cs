namespace ElbeRix.Flow.Communication.DC
{
    /// <summary>
    /// The kind of value a public property holds.
    /// </summary>
    public enum SharedValueType
    {
        Text,
        Number,
        String
    }
}
