/*
 * A workflow entry point for the analysis model that adds nothing to its base.
 */
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Designer.Analysis
{
	class AnalysisEntryPoint : WorkflowEntryPoint
	{
		public AnalysisEntryPoint(Workflow workflow)
			: base(workflow)
		{
		}
	}
}
