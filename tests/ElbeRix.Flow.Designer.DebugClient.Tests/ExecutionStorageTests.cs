/*
 * Checks that DebugExecutionStorage keeps a run's state and each sub-task's state in the root
 * storage it wraps. A second DebugExecutionStorage over the same InMemoryStorage reads both back,
 * while an unknown sub-task identity gets no state.
 */
using System;
using ElbeRix.Flow.Designer.DebugClient;
using ElbeRix.Framework.Storage;
using Xunit;

namespace ElbeRix.Flow.Designer.DebugClient.Tests
{
    public class ExecutionStorageTests
    {
        [Fact]
        public void StateIsKeptAndRestoredPerRunAndSubTask()
        {
            var root = new InMemoryStorage();
            var storage = new DebugExecutionStorage(root);
            storage.StateStorage.Write(storage.StateEntryKey, "step 3");
            var subTaskId = storage.GetUniqueSubTaskExecutionIdentity();
            var subTask = storage.CreateSubtaskStorage(subTaskId);
            subTask.StateStorage.Write(subTask.StateEntryKey, "step 1");

            // A storage over the same root restores both states.
            var restored = new DebugExecutionStorage(root);
            Assert.Equal("step 3", restored.StateStorage.ReadOrNull(restored.StateEntryKey));
            // Reads the literal key "State", so the test relies on a sub-task's entry key being
            // that text.
            Assert.Equal("step 1", restored.CreateSubtaskStorage(subTaskId).StateStorage.ReadOrNull("State"));

            // Another sub-task starts with no state of its own.
            Assert.Null(restored.CreateSubtaskStorage(Guid.NewGuid()).StateStorage.ReadOrNull("State"));
            // Two calls must give distinct identities.
            Assert.NotEqual(subTaskId, storage.GetUniqueSubTaskExecutionIdentity());
        }
    }
}
