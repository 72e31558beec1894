/*
 * Data contract describing one editor, serialized inside GetTaskUIResponse; all its members are
 * plain strings.
 */
using System.Runtime.Serialization;

namespace Elberix.Connector.Shared.Misc.Responses
{
    /// <summary>
    /// The editor a task UI assembly holds.
    /// </summary>
    [DataContract]
    public class TaskUIEditor
    {
        /// <summary>
        /// Each member name is its XML element name, so renaming a property changes the wire format
        /// that readers expect.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string Assembly { get; set; }

        [DataMember]
        public string AssemblyVersion { get; set; }

        [DataMember]
        public string Settings { get; set; }
    }
}
