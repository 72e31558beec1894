/*
 * Supplies variable names as strings, taking no organization argument.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface IOrganizationVariableSource
    {
        IReadOnlyCollection<string> GetVariables();
    }
}
