using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC
{
    /// <summary>
    /// A connector of the environment as the designer sees it: its instance name, its species (the
    /// connector type, e.g. "Http.Rest"), the connector and UI types that serve it and its
    /// configuration. Workflows use it under its own name, so NewConnectorName is the Name.
    /// </summary>
    [Serializable]
    public class SharedDesignerConnector : SharedApplicationPackageDesignerConnector
    {
        public SharedDesignerConnector(string name, string label, string species, string connectorTypeName, string connectorTypeFullName,
            string connectorUITypeName, string connectorUITypeFullName, IDictionary<string, string> configuration, bool isBuiltIn,
            string packageName, Guid? applicationPackageId, Guid? connectorId)
        {
            Name = name;
            NewConnectorName = name;
            Label = label;
            Species = species;
            ConnectorTypeName = connectorTypeName;
            ConnectorTypeFullName = connectorTypeFullName;
            ConnectorUITypeName = connectorUITypeName;
            ConnectorUITypeFullName = connectorUITypeFullName;
            Configuration = configuration;
            IsBuiltIn = isBuiltIn;
            PackageName = packageName;
            ApplicationPackageId = applicationPackageId;
            ConnectorId = connectorId;
        }

        public string Label { get; set; }

        public string Species { get; set; }

        public string ConnectorTypeName { get; set; }

        public string ConnectorTypeFullName { get; set; }

        public string ConnectorUITypeName { get; set; }

        public string ConnectorUITypeFullName { get; set; }

        public IDictionary<string, string> Configuration { get; set; }

        public bool IsBuiltIn { get; set; }

        public string PackageName { get; set; }

        public Guid? ApplicationPackageId { get; set; }

        public Guid? ConnectorId { get; set; }

        /// <summary>
        /// Whether each user signs in to the connector with settings of their own.
        /// </summary>
        public bool RequiresAuthentication { get; set; }

        /// <summary>
        /// Shown where the connectors are listed for picking.
        /// </summary>
        public override string ToString() => Label ?? Name;
    }
}
