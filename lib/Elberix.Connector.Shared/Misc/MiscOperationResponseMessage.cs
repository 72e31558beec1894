/*
 * The reply message for a miscellaneous operation, carrying its response beside the inherited
 * correlation id.
 */
using System.Runtime.Serialization;

namespace Elberix.Connector.Shared.Misc
{
    [DataContract]
    public class MiscOperationResponseMessage : ConnectorServiceMessage
    {
        [DataMember]
        public MiscResponse Response { get; set; }
    }
}
