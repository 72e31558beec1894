using System;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// An arrow of a compiled workflow: it leads from the step that holds it to Target.
    /// </summary>
    public class Connection
    {
        public Connection(WorkflowStep target)
        {
            Target = target;
        }

        public static Connection To(WorkflowStep target) => new Connection(target);

        public WorkflowStep Target { get; private set; }

        public void ReplaceTarget(WorkflowStep target)
        {
            Target = target;
        }

        /// <summary>
        /// Puts the step between this connection and its target: this connection leads to the
        /// step, and the step leads on to the old target.
        /// </summary>
        public void Insert(SingleConnectionStep step)
        {
            step.Connection = new Connection(Target);
            Target = step;
        }
    }
}
