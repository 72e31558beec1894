using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// An object of the repository (a workflow and the like) with its loaded versions, newest
    /// first.
    /// </summary>
    [Serializable]
    public class SharedFlowServerObject
    {
        public SharedFlowServerObject()
        {
            this.MetaData = new SharedFlowServerObjectMetaData();
            this.Versions = new List<SharedFlowServerObjectVersion>();
        }

        public Guid Identifier { get; set; }

        public SharedFlowServerObjectMetaData MetaData { get; set; }

        public List<SharedFlowServerObjectVersion> Versions { get; set; }

        /// <summary>
        /// How many versions the server holds; Versions may hold fewer.
        /// </summary>
        public int TotalVersionCount { get; set; }

        /// <summary>
        /// The login of the user editing the object, or null.
        /// </summary>
        public string CurrentEditor { get; set; }

        public bool Scheduled { get; set; }

        /// <summary>
        /// The application package the object belongs to, or Guid.Empty.
        /// </summary>
        public Guid ApplicationPackageId { get; set; }
    }
}
