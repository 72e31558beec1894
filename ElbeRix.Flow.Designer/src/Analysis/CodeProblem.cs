/*
 * A Problem placed in code text by a start position and a length, with its message and severity
 * fixed at construction.
 */
namespace ElbeRix.Flow.Designer.Analysis
{
	public class CodeProblem : Problem
	{
		public CodeProblem(string message, WorkflowProblemSeverity severity, int start, int length)
		{
			Text = message;
			Severity = severity;
			Start = start;
			Length = length;
		}


		public override string Text { get; }

		public override WorkflowProblemSeverity Severity { get; }

		public int Start { get; }
		public int Length { get; }
	}
}
