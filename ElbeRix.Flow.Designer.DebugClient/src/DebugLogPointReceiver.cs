/*
 * Event receiver for debug runs whose two handlers have empty bodies. Registered log points, their
 * variables and end-of-workflow events are therefore dropped without being stored.
 */
using ElbeRix.Flow.Engine.Context;
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.DebugClient
{
    public class DebugLogPointReceiver : IEventReceiver
    {
        public void RegisterLogPoint(Guid executionIdentifier, Guid workflowIdentifier, string name, IEnumerable<KeyValuePair<string, string>> variables, bool fromOfflineLane)
        { }

        public void RegisterEndWorkflow(Guid executionIdentifier, Guid workflowIdentifier, DateTime startTime, string login, IEnumerable<KeyValuePair<string, string>> variables, Guid? processIdentity)
        { }
    }
}
