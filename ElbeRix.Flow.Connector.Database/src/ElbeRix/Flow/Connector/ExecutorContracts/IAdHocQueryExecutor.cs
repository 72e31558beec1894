/*
 * WCF service contract exposing three request/response operations: running a query that returns
 * multiple records, running one that returns a single value, and a ping.
 */
using System.ServiceModel;

namespace ElbeRix.Flow.Connector.ExecutorContracts
{
    [ServiceContract]
    public interface IAdHocQueryExecutor
    {
        [OperationContract]
        ExecuteMultipleRecordsQueryResponse ExecuteMultipleRecordsQuery(ExecuteMultipleRecordsQueryRequest request);

        [OperationContract]
        ExecuteSingleValueQueryResponse ExecuteSingleValueQuery(ExecuteSingleValueQueryRequest request);

        [OperationContract]
        PingResponse Ping(PingRequest request);
    }
}
