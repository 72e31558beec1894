using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Model.Machine;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// The connector tasks of a compiled workflow, by their unique task identifier.
    /// </summary>
    [Serializable]
    public class ConnectorTaskCollection
    {
        public Dictionary<string, ConnectorTask> ConnectorTasks { get; } = new Dictionary<string, ConnectorTask>();

        /// <summary>
        /// Adds the tasks of another collection (an included or sub workflow); identifiers already
        /// present keep their task.
        /// </summary>
        public void Include(ConnectorTaskCollection other)
        {
            foreach (var pair in other.ConnectorTasks)
            {
                if (!ConnectorTasks.ContainsKey(pair.Key))
                    ConnectorTasks.Add(pair.Key, pair.Value);
            }
        }
    }
}
