using System;

namespace ElbeRix.Flow.Communication.DC
{
    /// <summary>
    /// A connector type's task editor as its service serves it: the UI assembly with its version and
    /// file name, the editor in it, and the further files it needs (each carrying only assembly,
    /// file name and version).
    /// </summary>
    [Serializable]
    public class SharedConnectorTaskUI
    {
        public byte[] Assembly { get; set; }

        public string Version { get; set; }

        public string FileName { get; set; }

        public string EditorName { get; set; }

        public string EditorVersion { get; set; }

        public string EditorAssemblyName { get; set; }

        public string EditorAssemblyVersion { get; set; }

        public string Settings { get; set; }

        public SharedConnectorTaskUI[] AdditionalFiles { get; set; }
    }
}
