using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC.ExtendedQuery;

namespace ElbeRix.Flow.Communication.DC.Monitoring
{

    /// <summary>
    /// Asks for one page of the running instances of a monitored application.
    /// </summary>
    [Serializable]
    public class SharedMonitoredApplicationInstancesRequest
    {
        public Guid ApplicationIdentity { get; set; }

        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public string LanguageCode { get; set; }

        /// <summary>
        /// Text the instances' text fields must contain; empty for all.
        /// </summary>
        public string StringFieldsFilter { get; set; }

        public List<SharedOrderByField> OrderByFields { get; set; } = new List<SharedOrderByField>();
    }
}
