using System;

namespace ElbeRix.Flow.Designer.Services.ApplicationPackage
{
    /// <summary>
    /// DataContarct for getting information about fso outside to an application package
    /// This data is used in the designer to get the files from the right place outsode the application package
    /// </summary>
    public class ApplicationPackageFsoFileInfo
    {
        /// <summary>
        /// The path to the FSO File, relative from services/workflow
        /// </summary>
        public string FilePath { get; set; } = null!;

        /// <summary>
        /// Unique key for this FSO version
        /// </summary>
        public Guid VersionId { get; set; }

        /// <summary>
        /// The actual json string
        /// </summary>
        public string? Data { get; set; }
    }
}
