using System;

namespace ElbeRix.Flow.Communication.DC.Portal.Models
{

    /// <summary>
    /// A tab of the web portal.
    /// </summary>
    [Serializable]
    public class TabBaseViewModel
    {
        public Guid Code { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// The tab's name as the portal knows it.
        /// </summary>
        public string InternalName { get; set; }
    }
}
