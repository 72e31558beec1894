using System.Runtime.Serialization;

namespace Elberix.Connector.Shared.Misc.Requests
{
    /// <summary>
    /// Asks a connector service for its task editor; with InformationOnly the answer leaves the
    /// assemblies out.
    /// </summary>
    [DataContract]
    public class GetTaskUIRequest : MiscRequest
    {
        [DataMember]
        public string FlowUser { get; set; }

        [DataMember]
        public string FlowRole { get; set; }

        [DataMember]
        public bool InformationOnly { get; set; }
    }
}
