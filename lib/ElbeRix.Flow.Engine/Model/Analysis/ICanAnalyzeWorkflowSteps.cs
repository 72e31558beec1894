using System.Collections.Generic;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Model.Analysis
{
    /// <summary>
    /// What the variable scope analysis asks about single steps: which variables a step writes,
    /// and whether a step joins the variables of all its incoming arms.
    /// </summary>
    public interface ICanAnalyzeWorkflowSteps
    {
        /// <summary>
        /// The variables the step writes, given the variables visible before it.
        /// </summary>
        IEnumerable<WorkflowVariable> TryGetOutput(WorkflowStep step, IVariableSpace variableSpace);

        /// <summary>
        /// True for a step that waits for all its incoming arms (a join of parallel arms), so the
        /// variables of every arm reach it; otherwise only variables present on every arm do.
        /// </summary>
        bool ForwardsVariablesFromAllArms(WorkflowStep step);
    }
}
