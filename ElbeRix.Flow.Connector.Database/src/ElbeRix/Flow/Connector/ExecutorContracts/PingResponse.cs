using System.Runtime.Serialization;

namespace ElbeRix.Flow.Connector.ExecutorContracts
{
    /// <summary>
    /// An executor's answer to a ping. Part of the IAdHocQueryExecutor WCF contract; no member of it is read in this code.
    /// </summary>
    [DataContract]
    public class PingResponse
    {
    }
}
