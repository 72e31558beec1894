using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// The sub-tasks a user step offers: verbs, checklists or item creations, each run as a subworkflow.
    /// </summary>
    public class SubTaskListItem
    {
        public IList<SubTask> SubTasks { get; } = new List<SubTask>();
    }
}
