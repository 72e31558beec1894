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
    }
}
