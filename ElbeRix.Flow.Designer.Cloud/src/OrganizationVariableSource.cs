/*
 * Binds a variables source to one organization, so GetVariables takes no argument and always
 * queries that fixed organization id.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class OrganizationVariableSource : IOrganizationVariableSource
    {
        public OrganizationVariableSource(IVariablesSource source, System.Guid organizationId)
        {
            Source = source;
            OrganizationId = organizationId;
        }

        public IVariablesSource Source { get; }

        public System.Guid OrganizationId { get; }

        public IReadOnlyCollection<string> GetVariables()
        {
            // Each call goes back to the source, and nothing is cached here.
            return Source.GetVariables(OrganizationId);
        }
    }
}
