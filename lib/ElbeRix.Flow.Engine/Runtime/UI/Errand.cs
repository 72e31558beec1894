using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// One item of a sub-task, with short "key: value" blurbs that describe it.
    /// </summary>
    public class Errand
    {
        public Errand(SubTask parentSubTask)
        {
            ParentSubTask = parentSubTask;
        }

        public SubTask ParentSubTask { get; }

        public IList<KeyValuePair<string, string>> Blurbs { get; } = new List<KeyValuePair<string, string>>();
    }
}
