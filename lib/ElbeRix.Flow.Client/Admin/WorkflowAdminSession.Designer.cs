using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Connector.Designer;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// What the designer's presenters ask of the workflow session beyond loading and saving.
    /// </summary>
    public partial class WorkflowAdminSession
    {
        private readonly Dictionary<Guid, string> workflowCache = new Dictionary<Guid, string>();

        /// <summary>
        /// The connectors of the environment, as the designer provides them.
        /// </summary>
        public IConnectorProvider ConnectorProvider { get; set; }

        public ElbeRix.Flow.Communication.DC.SharedDesignerServerInfo GetDesignerServerInfo(bool silent)
        {
            return this.GetServerInformation();
        }

        /// <summary>
        /// Forgets the content read for the version, so the next read asks the repository.
        /// </summary>
        public void InvalidateWorkflowCache(Guid versionIdentifier)
        {
            lock (this.workflowCache)
            {
                this.workflowCache.Remove(versionIdentifier);
            }
        }

        /// <summary>
        /// Marks the object as belonging to the application package and saves it.
        /// </summary>
        public void UpdateFlowServerObjectAndWorkflowHeader(Guid applicationPackageIdentifier, SharedFlowServerObject serverObject)
        {
            serverObject.MetaData.ApplicationMetaData["ApplicationPackageId"] = applicationPackageIdentifier.ToString();
            this.SaveServerObject(serverObject);
        }
    }
}
