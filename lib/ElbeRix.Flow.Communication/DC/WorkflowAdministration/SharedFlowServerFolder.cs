using System;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// A folder of the repository; subscribed folders hold content taken from another server.
    /// </summary>
    [Serializable]
    public class SharedFlowServerFolder
    {
        public SharedFlowServerFolder()
        {
        }

        public SharedFlowServerFolder(Guid identifier, string name, Guid parentIdentifier, string subscriptionLinkOrNull = null)
        {
            this.Identifier = identifier;
            this.Name = name;
            this.ParentIdentifierOrEmptyGuid = parentIdentifier;
            this.SubscriptionLinkOrNull = subscriptionLinkOrNull;
        }

        public Guid Identifier { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The parent folder, or Guid.Empty at the top level.
        /// </summary>
        public Guid ParentIdentifierOrEmptyGuid { get; set; }

        /// <summary>
        /// Where a subscribed folder's content comes from; null for a plain folder.
        /// </summary>
        public string SubscriptionLinkOrNull { get; set; }

        public bool IsSubscribed => this.SubscriptionLinkOrNull != null;
    }
}
