using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// The kind of output a workflow gives back.
    /// </summary>
    [Serializable]
    public class SharedWorkflowOutputType
    {
        public static SharedWorkflowOutputType Empty => new SharedWorkflowOutputType();
    }
}
