using System.Runtime.Serialization;

namespace ElbeRix.Flow.Connector.ExecutorContracts
{
    /// <summary>
    /// The result of one ad hoc query. Part of the IAdHocQueryExecutor WCF contract; no member of it is read in this code.
    /// </summary>
    [DataContract]
    public class ExecuteMultipleRecordsQueryResponse
    {
    }
}
