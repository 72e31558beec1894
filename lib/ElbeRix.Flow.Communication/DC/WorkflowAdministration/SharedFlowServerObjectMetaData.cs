using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// What the repository knows of an object besides its versions: name, type, folder and the
    /// free application meta data.
    /// </summary>
    [Serializable]
    public class SharedFlowServerObjectMetaData
    {
        public SharedFlowServerObjectMetaData()
        {
            this.ApplicationMetaData = new Dictionary<string, string>();
        }

        public string Name { get; set; }

        public ServerObjectType Type { get; set; }

        public Guid FolderIdentifier { get; set; }

        public Dictionary<string, string> ApplicationMetaData { get; set; }

        public List<SharedPublicPropertyDescription> PublicProperties { get; set; }

        public SharedPredefinedWorkflowInput PredefinedWorkflowInput { get; set; }

        public SharedWorkflowOutputType WorkflowOutputType { get; set; }

        /// <summary>
        /// Deleted objects stay in the repository with their versions.
        /// </summary>
        public bool Deleted { get; set; }
    }
}
