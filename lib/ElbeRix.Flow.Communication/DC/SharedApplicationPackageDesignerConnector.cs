using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// A connector configured in an application package. Name is the connector instance name the
    /// server knows; NewConnectorName is the name the package's workflows use for it.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageDesignerConnector
    {
        public string Name { get; set; }

        public string NewConnectorName { get; set; }
    }
}
