/*
 * Execution state storage for debug runs that splits one persistent store into subsectors. State
 * is kept under the "State" subsector.
 */
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using System;

namespace ElbeRix.Flow.Designer.DebugClient
{
    internal class DebugExecutionStorage : IExecutionStateStorage
    {
        private readonly IPersistentStorage _root;

        public DebugExecutionStorage(IPersistentStorage root)
        {
            _root = root;
        }

        public string StateEntryKey => "State";

        public IPersistentStorage StateStorage => _root.Subsector("State");

        public IExecutionStateStorage CreateSubtaskStorage(Guid executionIdentity)
        {
            // Each subtask gets a subsector named by its identity's short GUID. The new instance
            // uses that subsector as its root, so deeper subtasks nest in the same way.
            return new DebugExecutionStorage(_root.Subsector(executionIdentity.ToShortGuid()));
        }

        public Guid GetUniqueSubTaskExecutionIdentity()
        {
            return Guid.NewGuid();
        }
    }
}
