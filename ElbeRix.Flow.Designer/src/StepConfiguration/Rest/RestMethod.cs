namespace ElbeRix.Flow.Designer.StepConfiguration.Rest
{
    /// <summary>
    /// The HTTP method of a REST call step.
    /// </summary>
    public enum RestMethod
    {
        GET,
        POST,
        PUT,
        PATCH,
        DELETE,
        HEAD
    }
}
