using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// Receives the log points a workflow passes and the end of each run, with the variables'
    /// values as text.
    /// </summary>
    public interface IEventReceiver
    {
        void RegisterLogPoint(Guid executionIdentifier, Guid workflowIdentifier, string name, IEnumerable<KeyValuePair<string, string>> variables, bool fromOfflineLane);

        void RegisterEndWorkflow(Guid executionIdentifier, Guid workflowIdentifier, DateTime startTime, string login, IEnumerable<KeyValuePair<string, string>> variables, Guid? processIdentity);
    }
}
