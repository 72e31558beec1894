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
    }
}
