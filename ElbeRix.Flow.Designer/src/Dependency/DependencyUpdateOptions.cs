/*
 * Carries flags for which dependency kinds to update and whether to publish, plus a commit comment
 * and server objects to skip, settable only within this assembly.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Dependency
{
    public class DependencyUpdateOptions
    {
        public bool UpdateTransitiveDependencies { get; set; }
        public bool UpdateIncludedWorkflows { get; set; }
        public bool UpdateLinkedWorkflows { get; set; }
        public bool UpdateSuitcaseItems { get; set; }
        public bool PublishWorkflows { get; set; }
        public string CommitComment { get; set; }
        public IEnumerable<System.Guid> ExcludedServerObjects { get; internal set; }
    }
}
