using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// The files a user step shows and lets the user add to.
    /// </summary>
    public class FileGalleryItem
    {
        public string Prompt { get; set; }

        public string Source { get; set; }

        public bool AutoShow { get; set; }

        public ElbeRix.Flow.Engine.Model.UI.FileGalleryUploadMode UploadMode { get; set; }

        public IList<string> AllowedSuffixes { get; set; } = new List<string>();
    }
}
