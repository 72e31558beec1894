namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// The client program's link to Flow servers and its client context.
    /// </summary>
    public class FlowClient
    {
        public FlowClient(FlowClientContext clientContext)
        {
            ClientContext = clientContext;
        }

        public FlowClientContext ClientContext { get; }

        /// <summary>
        /// The serializer the client's local stores and server calls use.
        /// </summary>
        public ElbeRix.Framework.Serialization.ISerializer Serializer { get; } = new ElbeRix.Framework.Json.JsonDotNetSerializer();

        /// <summary>
        /// The address of the server the client talks to; null before one is set.
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// The server the client is linked to (the in-memory stand-in); null before one is set.
        /// </summary>
        public FlowServerRepository Server { get; set; }

        /// <summary>
        /// A new line to the linked server.
        /// </summary>
        public Runtime.Remote.RemoteChannel CreateRemoteChannel()
        {
            return new Runtime.Remote.RemoteChannel(Server ?? throw new System.InvalidOperationException("The client is linked to no server."));
        }
    }
}
