namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// The kind of program a client is.
    /// </summary>
    public enum ClientType
    {
        Unknown,
        Designer,
        Desktop,
        Web,
        Mobile,
        Server
    }
}
