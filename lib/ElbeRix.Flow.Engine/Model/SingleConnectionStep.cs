/*
 * Base for steps with at most one way out, held in Connection; AllConnections, Disconnect and
 * Connect all work on that one property. Subclasses build their run instances and may report more
 * used variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A step with one way out.
    /// </summary>
    public abstract class SingleConnectionStep : WorkflowStep
    {
        protected SingleConnectionStep(Workflow workflow, IEnumerable<DataNode> dataNodes)
            : base(workflow, dataNodes)
        {
        }

        protected SingleConnectionStep(Workflow workflow, Guid identity, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
        }

        public Connection Connection { get; set; }

        /// <summary>
        /// Leads this step to target (a second call replaces the first) and gives back target.
        /// </summary>
        public WorkflowStep Connect(WorkflowStep target)
        {
            Connection = new Connection(target);
            return target;
        }

        /// <summary>
        /// isIncluded is not looked at; this overload does exactly what Connect(target) does.
        /// </summary>
        public WorkflowStep Connect(WorkflowStep target, bool isIncluded)
        {
            return Connect(target);
        }

        /// <summary>
        /// An unconnected step gives an empty sequence, a connected one a sequence of just its
        /// connection.
        /// </summary>
        public override IEnumerable<Connection> AllConnections =>
            Connection == null ? Enumerable.Empty<Connection>() : new[] { Connection };

        public override void Disconnect(Connection connection)
        {
            // Only the current connection is cleared; passing any other connection leaves the step
            // unchanged.
            if (Connection == connection)
                Connection = null;
        }

        public override IEnumerable<string> GetNamesOfUsedVariables()
        {
            // By default a step uses no variables; subclasses override this.
            yield break;
        }
    }
}
