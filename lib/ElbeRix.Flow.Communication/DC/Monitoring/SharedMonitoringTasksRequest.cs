using ElbeRix.Flow.Communication.DC.ExtendedQuery;
using System.Collections.Generic;
using System;

namespace ElbeRix.Flow.Communication.DC.Monitoring
{

    /// <summary>
    /// Asks for one page of the open tasks.
    /// </summary>
    [Serializable]
    public class SharedMonitoringTasksRequest
    {
        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public string LanguageCode { get; set; }

        /// <summary>
        /// Whether archived tasks are included.
        /// </summary>
        public bool WithArchive { get; set; }

        /// <summary>
        /// Whether finished tasks are included.
        /// </summary>
        public bool WithFinished { get; set; }

        /// <summary>
        /// Text the tasks' text fields must contain; empty for all.
        /// </summary>
        public string StringFieldsFilter { get; set; }

        /// <summary>
        /// A field must equal the filter text, not just contain it.
        /// </summary>
        public bool StrictFilter { get; set; }

        public List<SharedOrderByField> OrderByFields { get; set; } = new List<SharedOrderByField>();
    }
}
