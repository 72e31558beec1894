/*
 * Connector identity for a step: an optional id plus instance and type names.
 */
using System;

namespace ElbeRix.Flow.Designer
{
    public interface IConnectorStepConfiguration
    {
        Guid? ConnectorId { get; set; }

        string ConnectorInstanceName { get; set; }

        string ConnectorTypeName { get; set; }
    }
}
