/*
 * Returns the variable names held for a given organization id.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface IVariablesSource
    {
        IReadOnlyCollection<string> GetVariables(Guid organizationId);
    }
}
