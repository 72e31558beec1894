using System;
using System.Xml.Linq;

namespace ElbeRix.Flow.Engine.Model.Machine
{
    /// <summary>
    /// A connector step's task: the command for the connector instance of that name, and the
    /// variable its result goes to.
    /// </summary>
    [Serializable]
    public class ConnectorTask
    {
        public ConnectorTask(string identifier, XElement commandElement, string connectorInstanceName, string targetVariableName, Guid connectorId)
        {
            Identifier = identifier;
            CommandElement = commandElement;
            ConnectorInstanceName = connectorInstanceName;
            TargetVariableName = targetVariableName;
            ConnectorId = connectorId;
        }

        public string Identifier { get; }

        public XElement CommandElement { get; }

        public string ConnectorInstanceName { get; set; }

        public string TargetVariableName { get; }

        public Guid ConnectorId { get; }
    }
}
