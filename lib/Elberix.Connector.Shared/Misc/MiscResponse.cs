using System;
using System.Runtime.Serialization;

namespace Elberix.Connector.Shared.Misc
{
    /// <summary>
    /// The answer to a miscellaneous operation, carried by a MiscOperationResponseMessage.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Responses.GetTaskUIResponse))]
    public abstract class MiscResponse
    {
        [DataMember]
        public Guid CorrelationId { get; set; }
    }
}
