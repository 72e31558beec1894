using ElbeRix.Flow.Designer.CanvasItems;

namespace ElbeRix.Flow.Designer.Analysis
{
	/// <summary>
	/// Represents an arbitrary problem found during analysis
	/// </summary>
	public abstract class Problem
	{
		/// <summary>
		/// To be shown to the user
		/// </summary>
		public abstract string Text { get; }

		/// <summary>
		/// How severe is the problem?
		/// </summary>
		public abstract WorkflowProblemSeverity Severity { get; }

		/// <summary>
		/// Is this a blocker?
		/// </summary>
		public bool IsBlocker => Severity == WorkflowProblemSeverity.Blocker;

		/// <summary>
		/// Is this a warning?
		/// </summary>
		public bool IsWarning => Severity == WorkflowProblemSeverity.Warning;
	}
}
