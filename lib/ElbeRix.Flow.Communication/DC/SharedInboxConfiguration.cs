using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// An inbox shown as an entry of a menu.
    /// </summary>
    [Serializable]
    public class SharedInboxConfiguration
    {
        public Guid Identifier { get; set; }

        public SharedMultilanguageString Title { get; set; } = new SharedMultilanguageString();

        public SharedMultilanguageString Description { get; set; }

        public int ColorIndex { get; set; }

        public string IconString { get; set; }

        /// <summary>
        /// The workflows whose tasks the inbox shows.
        /// </summary>
        public List<SharedInboxWorkflowSieve> Sieves { get; set; } = new List<SharedInboxWorkflowSieve>();
    }
}
