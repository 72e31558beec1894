/*
 * Carries a user's request for help with one workflow run as a serializable object of settable
 * properties. It holds the ids of the execution, workflow, version, process and handover, the
 * user's and the responder's comments, a packed execution, the request's status and the names of
 * the instance and transaction.
 */
using System;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A user's request for help with a running workflow.
    /// </summary>
    [Serializable]
    public class SharedHelpRequest
    {
        public string Id { get; set; }

        public string Login { get; set; }

        public Guid ExecutionId { get; set; }

        public Guid Workflow { get; set; }

        public string WorkflowName { get; set; }

        public Guid WorkflowVersion { get; set; }

        public Guid ProcessIdentity { get; set; }

        public Guid HandoverId { get; set; }

        public DateTime TimeStamp { get; set; }

        public string RequestComment { get; set; }

        public string ResponseComment { get; set; }

        public PackedContent DeliverableExecution { get; set; }

        /// <summary>
        /// Starts at New, the enum's zero member, until it is set.
        /// </summary>
        public SharedHelpRequestStatus Status { get; set; }

        public string LanguageCode { get; set; }

        public string ErrorMessage { get; set; }

        public string InstanceName { get; set; }

        public string TransactionName { get; set; }
    }
}
