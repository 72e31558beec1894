/*
 * Models a branching step. Rule connections are kept in the order they were added, and the
 * fallback is a separate, optional connection. AllConnections lists the rule connections first and
 * the fallback last, and Disconnect removes a given connection from whichever place holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Rule;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A branch: the run takes the first connection whose rules hold, else the fallback.
    /// </summary>
    public class DecisionStep : WorkflowStep
    {
        private readonly List<RuleConnection> ruleConnections = new List<RuleConnection>();

        public DecisionStep(Workflow workflow, Guid identity, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
        }

        public IReadOnlyList<RuleConnection> RuleConnections => ruleConnections;

        /// <summary>
        /// Where the run goes when no rules hold; a second call replaces the first.
        /// </summary>
        public Connection FallbackConnection { get; private set; }

        public void ConnectFallback(WorkflowStep target)
        {
            FallbackConnection = new Connection(target);
        }

        public void ConnectWithRules(RuleSet rules, WorkflowStep target)
        {
            ruleConnections.Add(new RuleConnection(rules, target));
        }

        public override IEnumerable<Connection> AllConnections =>
            FallbackConnection == null ? ruleConnections : ruleConnections.Concat(new[] { FallbackConnection });

        public override void Disconnect(Connection connection)
        {
            if (FallbackConnection == connection)
                FallbackConnection = null;
            // A connection that is not a RuleConnection casts to null, so the list removal then
            // finds nothing. Checking the fallback first lets one call handle either kind.
            ruleConnections.Remove(connection as RuleConnection);
        }

        public override IEnumerable<string> GetNamesOfUsedVariables()
        {
            // Names no variables of its own.
            yield break;
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            // With no rule connections the step gets a DecisionStepInstance; any rule connection
            // makes it a ScriptedStepInstance.
            return ruleConnections.Count == 0 ? new DecisionStepInstance(this) : new ScriptedStepInstance(this);
        }

        /// <summary>
        /// A connection taken when its rules hold.
        /// </summary>
        public class RuleConnection : Connection
        {
            public RuleConnection(RuleSet rules, WorkflowStep target)
                : base(target)
            {
                Rules = rules;
            }

            public RuleSet Rules { get; }
        }
    }
}
