using System.Runtime.Serialization;

namespace ElbeRix.Flow.Connector.ExecutorContracts
{
    /// <summary>
    /// One ad hoc query for an executor to run. Part of the IAdHocQueryExecutor WCF contract; no member of it is read in this code.
    /// </summary>
    [DataContract]
    public class ExecuteMultipleRecordsQueryRequest
    {
    }
}
