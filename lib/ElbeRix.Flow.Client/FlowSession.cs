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
            this.UserFullName = login;
            this.FlowClient.Server = flowServerContact?.Repository;
        }

        public FlowServerContact FlowServerContact { get; }

        public string Login { get; }

        /// <summary>
        /// The user's full name once the server told it; the login until then.
        /// </summary>
        public string UserFullName { get; set; }

        /// <summary>
        /// Every role the user holds on the server.
        /// </summary>
        public List<string> AllUserRoles { get; } = new List<string>();

        IEnumerable<string> IFlowSession.AllUserRoles => AllUserRoles;

        public FlowClient FlowClient { get; set; } = new FlowClient(FlowClientContext.ForDesigner());

        public System.Guid SittingKey { get; } = System.Guid.NewGuid();

        /// <summary>
        /// The texts shown for server errors, by the server's error message; none until set.
        /// </summary>
        public Dictionary<string, string> Translations { get; } = new Dictionary<string, string>();

        IReadOnlyDictionary<string, string> IFlowSession.Translations => Translations;

        /// <summary>
        /// What the signed-in user may do: the access level of the server's profile with this
        /// login; User when the server has no such profile.
        /// </summary>
        public ElbeRix.Flow.Communication.DC.Administration.SharedAccessLevel AccessLevel
        {
            get
            {
                var profiles = this.FlowServerContact?.Repository?.UserProfiles;
                if (profiles == null)
                    return ElbeRix.Flow.Communication.DC.Administration.SharedAccessLevel.User;
                lock (profiles)
                {
                    foreach (var profile in profiles)
                        if (string.Equals(profile.Login, this.Login, System.StringComparison.OrdinalIgnoreCase))
                            return profile.AccessLevel;
                }
                return ElbeRix.Flow.Communication.DC.Administration.SharedAccessLevel.User;
            }
        }
    }
}
