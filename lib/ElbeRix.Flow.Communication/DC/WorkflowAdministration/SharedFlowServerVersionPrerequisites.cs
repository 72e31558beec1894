using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// What a version needs from the server before it can run: the connector instances it calls,
    /// the user and environment variables it reads and the roles of its swimlanes.
    /// </summary>
    [Serializable]
    public class SharedFlowServerVersionPrerequisites
    {
        public SharedFlowServerVersionPrerequisites()
        {
        }

        public SharedFlowServerVersionPrerequisites(IEnumerable<string> connectors, IEnumerable<string> variables, IEnumerable<string> roles)
        {
            Connectors = connectors.ToList();
            Variables = variables.ToList();
            Roles = roles.ToList();
        }

        public List<string> Connectors { get; set; } = new List<string>();

        public List<string> Variables { get; set; } = new List<string>();

        public List<string> Roles { get; set; } = new List<string>();

        public static SharedFlowServerVersionPrerequisites Empty()
        {
            return new SharedFlowServerVersionPrerequisites();
        }

        /// <summary>
        /// The needs of both, each name listed once.
        /// </summary>
        public SharedFlowServerVersionPrerequisites Union(SharedFlowServerVersionPrerequisites other)
        {
            if (other == null)
            {
                return this;
            }

            return new SharedFlowServerVersionPrerequisites(
                Connectors.Union(other.Connectors),
                Variables.Union(other.Variables),
                Roles.Union(other.Roles));
        }
    }
}
