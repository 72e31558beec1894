using System;

namespace ElbeRix.Flow.Connector.UI
{
    /// <summary>
    /// Names the connector type ("rest", "Database", ...) a connector UI belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class FlowConnectorUIAttribute : Attribute
    {
        public FlowConnectorUIAttribute(string connectorType)
        {
            ConnectorType = connectorType;
        }

        public string ConnectorType { get; }
    }
}
