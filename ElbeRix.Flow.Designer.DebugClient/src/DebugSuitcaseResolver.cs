/*
 * Suitcase resolver that reports it can resolve no suitcase. ResolveSuitcase throws
 * NotImplementedException if it is called anyway.
 */
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime.Data;
using System;

namespace ElbeRix.Flow.Designer.DebugClient
{
    public class DebugSuitcaseResolver : ISuitcaseResolver
    {
        public Trinket ResolveSuitcase(Guid suitcaseIdentity, ITreasurer treasurer)
        {
            throw new NotImplementedException();
        }

        public bool CanResolve(Guid suitcaseIdentity) => false;
    }
}
