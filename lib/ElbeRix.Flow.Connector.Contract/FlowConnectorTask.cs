using System;
using System.Collections.Generic;
using ElbeRix.Flow.Connector.TaskAuthorization;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Diagnostic;
using ElbeRix.Framework.Serialization;

namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// Defaults for tasks: no authorization requirements, and no execution here (a task that
    /// only describes its step for the designer runs on the connector service instead).
    /// </summary>
    public abstract class FlowConnectorTask
    {
        public virtual IAuthorizationRequirements GetTaskAuthorizationRequirements(IAuthorizationConfiguration configuration = null)
        {
            return null;
        }

        public virtual Trinket Execute(IReadOnlyDictionary<string, Trinket> input, string userName, string password, IEnumerable<ITaskAuthorization> taskAuthorization,
            ITreasurer treasurer, IPackingKit packingKit, ITableTrinketFactory tableFactory, TimeMeasurement timeMeasurement)
        {
            throw new NotSupportedException(GetType().Name + " is not executed in the designer; it runs on the connector service.");
        }
    }
}
