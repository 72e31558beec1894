using Engine.Scripting2;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Analysis
{
	/// <summary>
	/// Performs static analysis on templated string
	/// </summary>
	public static class TemplateStringAnalysis
	{
		/// <summary>
		/// Tries parsing a template string and verifies it against a variable space
		/// </summary>
		public static IEnumerable<WorkflowProblem> FindProblems(this DesignerLocalizedString str, IVariableSpace variableSpace,IEnvironment<IModule<Symbol>> modules, VariableUsage scopeOrNull, ImageItem parent, bool requireTextOutput = true)
		{
			// A null string has no translations and therefore yields no problems.
			if (str == null)
				yield break;
			// Each translation is parsed and checked on its own, so one bad language is reported
			// even when the others are valid.
			foreach (var translation in str.Strings)
			{
				var compiled = FlowTextTemplate.Parse(translation.Text);
				foreach(var problem in	compiled.FindProblems(variableSpace, modules, scopeOrNull, parent, requireTextOutput))
					yield return problem;
			}
		}

		/// <summary>
		/// Tries parsing a template string and verifies it against a variable space, without a usage scope
		/// </summary>
		public static IEnumerable<WorkflowProblem> FindProblems(this DesignerLocalizedString str, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, ImageItem parent, bool requireText = true)
		{
			// The cast selects the overload that takes a usage scope rather than recursing into
			// this one.
			return FindProblems(str, variableSpace, modules, (VariableUsage)null, parent, requireText);
		}

		/// <summary>
		/// Gives any problems with the image sources used in a template string using the given variable space
		/// </summary>
		public static IEnumerable<WorkflowProblem> FindIncorrectImageSources(this DesignerLocalizedString str, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, ImageItem parent)
		{
			if (str == null)
				yield break;

			// Empty translations are skipped, so a blank image source is never reported as
			// invalid.
			foreach (var translation in str.Strings.Where(translation => !string.IsNullOrEmpty(translation.Text) && !FlowTextTemplate.Parse(translation.Text).IsValidImageSource(variableSpace)))
			{
				// One blocker is yielded for each invalid translation, so several translations can
				// give several problems.
				yield return WorkflowProblem.Blocker($"Image in {translation} is not valid", parent);
			}
		}
	}
}
