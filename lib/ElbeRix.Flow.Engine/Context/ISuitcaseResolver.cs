using System;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// Turns a suitcase (a value kept outside the run, by identity) back into its trinket.
    /// </summary>
    public interface ISuitcaseResolver
    {
        bool CanResolve(Guid suitcaseIdentity);

        Trinket ResolveSuitcase(Guid suitcaseIdentity, ITreasurer treasurer);
    }
}
