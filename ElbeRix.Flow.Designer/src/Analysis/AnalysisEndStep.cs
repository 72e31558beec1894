/*
 * Extends AnalysisStep with a settable result variable and a ScopeChange that is always true; the
 * clearHistory flag goes straight to the base step.
 */
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Analysis
{
	class AnalysisEndStep : AnalysisStep
	{
		public AnalysisEndStep(Workflow workflow, bool clearHistory)
			: base(workflow, clearHistory)
		{
		}

		public WorkflowVariable ResultVariable { get; set; }

		public override bool ScopeChange {
			get {
				return true;
			}
		}
	}
}
