using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Model.Analysis
{
    /// <summary>
    /// Tells which root variables a step reads.
    /// </summary>
    public interface ICanAnalyzeWorkflowStepVariableUsages
    {
        IEnumerable<string> GetRequiredRootVariables(WorkflowStep step);
    }
}
