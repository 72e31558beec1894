using System;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A compiled workflow: Identity names the workflow, Version the compiled version of it.
    /// </summary>
    public class Workflow
    {
        public Workflow(Guid identity, Guid version)
        {
            Identity = identity;
            Version = version;
        }

        public Guid Identity { get; }

        public Guid Version { get; }
    }
}
