/*
 * Converts type checker errors into designer problems carrying the same message. ToWorkflowProblem
 * ties the problem to a canvas step, while ToCodeProblem keeps the error's start and length in the
 * source so it can be shown at its location.
 */
using Engine.Scripting2.Typing;
using Engine.Scripting2.Parsing;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;

namespace ElbeRix.Flow.Designer.Scripting
{
	internal static class TypeErrorExtensions
	{
		/// <summary>
		/// Errors become blockers and every other level becomes a warning.
		/// </summary>
		public static WorkflowProblem ToWorkflowProblem(this TypeError error, ImageItem step)
		{
			if (error.Level == ErrorLevel.Error)
			{
				return WorkflowProblem.Blocker(error.Message, step);
			}

			return WorkflowProblem.Warning(error.Message, step);
		}

		public static CodeProblem ToCodeProblem(this Located<TypeError> error)
		{
			// Same severity rule as ToWorkflowProblem.
			if (error.Item.Level == ErrorLevel.Error)
			{
				return new CodeProblem(
					error.Item.Message, WorkflowProblemSeverity.Blocker, error.Start, error.Length);
			}

			return new CodeProblem(
				error.Item.Message, WorkflowProblemSeverity.Warning, error.Start, error.Length);
		}
	}
}
