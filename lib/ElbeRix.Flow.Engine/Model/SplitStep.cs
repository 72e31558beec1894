using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Where a run goes several ways: it goes on by the continuation (in the split's own lane)
    /// and starts a parallel track for each spawn (in other lanes).
    /// </summary>
    public class SplitStep : WorkflowStep
    {
        private readonly List<Connection> spawnConnections = new List<Connection>();

        public SplitStep(Workflow workflow, Guid identity)
            : base(workflow, identity, Enumerable.Empty<DataNode>())
        {
        }

        /// <summary>
        /// A split with no continuation that only starts the given step (a handover to another
        /// lane) as a spawn.
        /// </summary>
        public static SplitStep CreateSpawnSplit(Workflow workflow, WorkflowStep spawn)
        {
            var split = new SplitStep(workflow, Guid.NewGuid());
            split.ConnectSpawn(spawn);
            return split;
        }

        public Connection ContinuationConnectionOrNull { get; set; }

        public IReadOnlyList<Connection> SpawnConnections => spawnConnections;

        public void ConnectSpawn(WorkflowStep target)
        {
            spawnConnections.Add(new Connection(target));
        }

        public override IEnumerable<Connection> AllConnections =>
            ContinuationConnectionOrNull == null ? spawnConnections : new[] { ContinuationConnectionOrNull }.Concat(spawnConnections);

        public override void Disconnect(Connection connection)
        {
            if (ContinuationConnectionOrNull == connection)
                ContinuationConnectionOrNull = null;
            spawnConnections.Remove(connection);
        }

        public override IEnumerable<string> GetNamesOfUsedVariables()
        {
            yield break;
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new SplitStepInstance(this);
        }
    }
}
