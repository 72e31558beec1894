using System.Collections.Generic;

namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// A signed-in user's session with a Flow server.
    /// </summary>
    public class FlowSession : IFlowSession
    {
        public FlowSession(FlowServerContact flowServerContact, string login)
        {
            this.FlowServerContact = flowServerContact;
            this.Login = login;
        }

        public FlowServerContact FlowServerContact { get; }

        public string Login { get; }

        /// <summary>
        /// Every role the user holds on the server.
        /// </summary>
        public List<string> AllUserRoles { get; } = new List<string>();

        IEnumerable<string> IFlowSession.AllUserRoles => AllUserRoles;

        public FlowClient FlowClient { get; set; } = new FlowClient(FlowClientContext.ForDesigner());
    }
}
