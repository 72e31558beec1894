namespace ElbeRix.Flow.Client.Runtime.Remote
{
    /// <summary>
    /// A client's line to its server. Here the server is the in-memory stand-in
    /// FlowServerRepository.
    /// </summary>
    public class RemoteChannel
    {
        public RemoteChannel(FlowServerRepository server)
        {
            Server = server;
        }

        public FlowServerRepository Server { get; }
    }
}
