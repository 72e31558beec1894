/*
 * Holds a settable callback that runs a subworkflow for a checklist subtask and returns a boolean
 * asynchronously.
 */
using ElbeRix.Flow.Engine.Runtime.UI;
using System;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.DebugClient
{
    public class DebugExecutionHandlers
    {
        public Func<SubTask, CheckListSubTaskErrand, Task<bool>> RunSubworkflow { get; set; }
    }
}
