using System.Runtime.Serialization;

namespace Elberix.Connector.Shared.Misc.Responses
{
    /// <summary>
    /// A connector service's task editor: its UI assembly, the editor in it and the files it needs.
    /// </summary>
    [DataContract]
    public class GetTaskUIResponse : MiscResponse
    {
        [DataMember]
        public byte[] UIData { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public TaskUIEditor Editor { get; set; }

        [DataMember]
        public TaskUIFile[] AdditionalFiles { get; set; }
    }
}
