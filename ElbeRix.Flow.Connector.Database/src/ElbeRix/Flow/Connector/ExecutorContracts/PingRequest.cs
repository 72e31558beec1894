using System.Runtime.Serialization;

namespace ElbeRix.Flow.Connector.ExecutorContracts
{
    /// <summary>
    /// Asks an executor whether it is alive. Part of the IAdHocQueryExecutor WCF contract; no member of it is read in this code.
    /// </summary>
    [DataContract]
    public class PingRequest
    {
    }
}
