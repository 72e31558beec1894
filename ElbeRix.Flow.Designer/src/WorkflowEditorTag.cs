using System;

namespace ElbeRix.Flow.Designer
{
    /// <summary>
    /// Tag for the <see cref="ProcessEditor"/> tab.
    /// </summary>
    class WorkflowEditorTag
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowEditorTag"/> class.
        /// </summary>
        public WorkflowEditorTag()
        {
        }

        /// <summary>
        /// The name of the workflow or subworkflow currently edited.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public Guid Identifier { get; set; }

        /// <summary>
        /// Gets or sets the version identifier.
        /// </summary>
        /// <value>
        /// The version identifier.
        /// </value>
        public Guid VersionIdentifier { get; set; }
    }
}
