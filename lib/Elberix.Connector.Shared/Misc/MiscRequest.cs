using System;
using System.Runtime.Serialization;

namespace Elberix.Connector.Shared.Misc
{
    /// <summary>
    /// The request of a miscellaneous operation, carried by a MiscOperationRequestMessage.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Requests.GetTaskUIRequest))]
    public abstract class MiscRequest
    {
        [DataMember]
        public Guid CorrelationId { get; set; }
    }
}
