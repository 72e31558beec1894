namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// Whether the server can be reached.
    /// </summary>
    public class ServerBusState
    {
        public bool Offline { get; set; }
    }
}
