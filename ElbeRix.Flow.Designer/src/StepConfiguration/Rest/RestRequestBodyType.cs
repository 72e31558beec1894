namespace ElbeRix.Flow.Designer.StepConfiguration.Rest
{
    /// <summary>
    /// Where the body of a REST call comes from: an expression serialized as JSON, or a variable sent
    /// as JSON, as text or as binary.
    /// </summary>
    public enum RestRequestBodyType
    {
        JsonSerialized,
        JsonFromVariable,
        TextFromVariable,
        BinaryFromVariable
    }
}
