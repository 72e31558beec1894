using System.Collections.Generic;

namespace ElbeRix.Flow.Client.Admin
{

    /// <summary>
    /// What the customer's licence adds: extended write access and the process tags of the
    /// environment.
    /// </summary>
    public class CustomerExtendedInfo
    {
        public bool AllowExtendedWriteAccess { get; set; }

        public IEnumerable<KeyValuePair<string, string>> ProcessTags { get; set; } = new List<KeyValuePair<string, string>>();
    }
}
