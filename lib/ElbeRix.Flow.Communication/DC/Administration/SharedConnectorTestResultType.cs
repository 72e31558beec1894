namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// How a connector credentials test ended.
    /// </summary>
    public enum SharedConnectorTestResultType
    {
        Success,
        Failed,
        AuthenticationRequired,
        Unsupported,
        Reauthenticated
    }
}
