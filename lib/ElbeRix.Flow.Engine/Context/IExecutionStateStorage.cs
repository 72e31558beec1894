using System;
using ElbeRix.Framework.Storage;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// Where a run keeps its state: StateStorage holds it under StateEntryKey, and each sub-task
    /// run gets a storage of its own.
    /// </summary>
    public interface IExecutionStateStorage
    {
        string StateEntryKey { get; }

        IPersistentStorage StateStorage { get; }

        IExecutionStateStorage CreateSubtaskStorage(Guid executionIdentity);

        Guid GetUniqueSubTaskExecutionIdentity();
    }
}
