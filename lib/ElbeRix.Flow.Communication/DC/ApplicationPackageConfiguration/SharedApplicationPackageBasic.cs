using System;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// The basic settings of an application package: its name and the folder that holds it.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageBasic
    {
        public Guid Identifier { get; set; }

        public Guid FolderIdentifier { get; set; }

        public string Name { get; set; }

        public SharedApplicationPackageMetaData MetaData { get; set; }
    }
}
