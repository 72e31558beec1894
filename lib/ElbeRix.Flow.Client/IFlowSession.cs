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

        /// <summary>
        /// The key of this sitting (the client's stay with the server), sent with runtime calls.
        /// </summary>
        System.Guid SittingKey { get; }

        /// <summary>
        /// The texts shown for server errors, by the server's error message.
        /// </summary>
        IReadOnlyDictionary<string, string> Translations { get; }

        FlowServerContact FlowServerContact { get; }

        /// <summary>
        /// The signed-in user's name as shown in the designer.
        /// </summary>
        string UserFullName { get; }
    }
}
