/*
 * A connection to a target step that also carries a Parallelity number fixed at construction.
 */
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Designer.Analysis
{
	internal class AnalysisStepConnection : Connection
	{
		public AnalysisStepConnection(WorkflowStep target, int parallelity)
			: base(target)
		{
			Parallelity = parallelity;
		}

		public int Parallelity { get; }
	}
}
