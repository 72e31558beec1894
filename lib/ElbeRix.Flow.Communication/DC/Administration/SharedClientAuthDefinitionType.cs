namespace ElbeRix.Flow.Communication.DC.Administration
{
    /// <summary>
    /// Whether a connector asks the client for its own credentials.
    /// </summary>
    public enum SharedClientAuthDefinitionType
    {
        None,
        Auth
    }
}
