namespace ElbeRix.Flow.Designer.StepConfiguration.Rest
{
    /// <summary>
    /// How the response of a REST call is read.
    /// </summary>
    public enum RestResponseType
    {
        JSON,
        Text,
        Binary
    }
}
