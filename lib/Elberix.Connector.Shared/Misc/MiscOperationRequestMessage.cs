/*
 * A connector service message that names a miscellaneous operation and carries its request in the
 * shared wire form.
 */
using System.Runtime.Serialization;

namespace Elberix.Connector.Shared.Misc
{
    [DataContract]
    public class MiscOperationRequestMessage : ConnectorServiceMessage
    {
        [DataMember]
        public MiscOperation Operation { get; set; }

        [DataMember]
        public MiscRequest Request { get; set; }
    }
}
