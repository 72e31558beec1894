using System.Runtime.Serialization;

namespace Elberix.Connector.Shared.Misc.Responses
{
    /// <summary>
    /// A further file a task UI assembly needs beside it.
    /// </summary>
    [DataContract]
    public class TaskUIFile
    {
        [DataMember]
        public byte[] Data { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string Version { get; set; }
    }
}
