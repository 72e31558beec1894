using System.Collections.Generic;

namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// A signed-in user's session with a Flow server: the login, all roles the user holds and
    /// the client it came through.
    /// </summary>
    public interface IFlowSession
    {
        string Login { get; }

        IEnumerable<string> AllUserRoles { get; }

        FlowClient FlowClient { get; }

        FlowServerContact FlowServerContact { get; }

        /// <summary>
        /// The signed-in user's name as shown in the designer.
        /// </summary>
        string UserFullName { get; }
    }
}
