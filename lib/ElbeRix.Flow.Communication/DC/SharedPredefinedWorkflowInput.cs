using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// The input a workflow is started with, chosen among predefined kinds.
    /// </summary>
    [Serializable]
    public class SharedPredefinedWorkflowInput
    {
        public static SharedPredefinedWorkflowInput Empty => new SharedPredefinedWorkflowInput();
    }
}
