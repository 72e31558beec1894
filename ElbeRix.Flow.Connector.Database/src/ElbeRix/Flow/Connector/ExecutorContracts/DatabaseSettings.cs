using System;
using System.Runtime.Serialization;
using ElbeRix.Flow.Connector.Database;

namespace ElbeRix.Flow.Connector.ExecutorContracts
{
    /// <summary>
    /// The connection settings of a database connector instance, passed by value to an executor in
    /// another AppDomain or process.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DatabaseSettings
    {
        [DataMember] public string ConnectorInstanceName { get; set; }
        [DataMember] public DatabaseType DatabaseType { get; set; }
        [DataMember] public string InitializationCommandText { get; set; }
        [DataMember] public string CleanupCommandText { get; set; }
        [DataMember] public bool UseOpenIdLogin { get; set; }
        [DataMember] public string DefaultUserId { get; set; }
        [DataMember] public string DefaultPassword { get; set; }
        [DataMember] public bool RunAsFlowUser { get; set; }
        [DataMember] public bool UsePooling { get; set; }
        [DataMember] public string Instance { get; set; }
        [DataMember] public int? CommandTimeout { get; set; }
    }
}
