/*
 * Extension methods that analyse the flow script expressions embedded in a text template against a
 * variable space. Symbols come from expression segments only. Problem finding and return-variable
 * lookup first switch to a table's variable subspace when the scope resolves to a table, then
 * type-check each expression and map its errors to workflow problems. IsValidImageSource decides
 * whether the template can serve as an image source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Parsing;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Flow.Designer.CanvasItems;
using IComplexContents = Engine.Scripting2.Typing.IComplexContents;



namespace ElbeRix.Flow.Designer.Scripting
{
	internal static class FlowTextTemplateExtensions
	{
		public static IEnumerable<WorkflowVariable> TryGetResolvedVariablesOrEmpty(this FlowTextTemplate templateString, IVariableSpace variableSpace)
		{
			// Symbols that the space does not contain are dropped silently rather than reported.
			return templateString.AllSymbols()
				.Where(variableSpace.ContainsVariable)
				.Select(variableSpace.GetVariable);
		}

		public static IEnumerable<string> AllSymbols(this FlowTextTemplate templateString)
		{
			// The first kind of segment contributes no names and expression segments give their
			// identifiers; Distinct drops names used more than once.
			return templateString.Segments
				.SelectMany(s => s.Match(_ => Enumerable.Empty<string>(), e => e.AllIdentifiers()))
				.Distinct();
		}

		public static IEnumerable<WorkflowProblem> FindProblems(this FlowTextTemplate templateString, IVariableSpace variables, IEnvironment<IModule<Symbol>> modules, ImageItem step)
		{
			return FindProblems(templateString, variables, modules, null, step, true);
		}

		public static IEnumerable<WorkflowProblem> FindProblems(this FlowTextTemplate templateString, IVariableSpace variables, IEnvironment<IModule<Symbol>> modules, VariableUsage scopeOrNull, ImageItem step, bool requireTextOutput = true)
		{
			IVariableSpace availableVariables = variables;
			// The scope is used only if it resolves, even with missing type arguments, to a table;
			// otherwise all of the given variables stay in use.
			if (scopeOrNull != null
				&& variables.CanResolve(scopeOrNull, allowMissingTypeArguments: true)
				&& variables.Resolve(scopeOrNull) is TableVariable table)
			{
				availableVariables = table.ToVariableSubspace(availableVariables);
			}

			VariableSpaceEnvironment env = new(availableVariables, modules);
			List<ExpressionTypeResult> results = templateString.AllExpressions.Select(e => TypeChecker.Check(e, env, modules))
				.ToList();

			IEnumerable<WorkflowProblem> problems = results.SelectMany(r => r.Errors)
				.Select(e => e.Item.ToWorkflowProblem(step));

			// A template used as display text needs every expression to have a showable type; one
			// blocker is added for the whole template, not one per expression.
			if (requireTextOutput
				&& !results.All(r => r.Type.IsShowable()))
			{
				problems = problems.And(WorkflowProblem.Blocker("The expression does not return a text value.", step));
			}

			return problems;
		}

		public static IEnumerable<WorkflowProblem> FindProblemsForTrinketOutput(this FlowTextTemplate template, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, ImageItem step, VariableUsage scopeOrNull = null)
		{
			return FindProblems(template, variableSpace, modules, scopeOrNull, step, false);
		}

		public static WorkflowVariable TryGetReturnVariableOrNull(this FlowTextTemplate template, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, VariableUsage scopeOrNull = null)
		{
			if (scopeOrNull != null
				&& variableSpace.CanResolve(scopeOrNull, allowMissingTypeArguments: true)
				&& variableSpace.Resolve(scopeOrNull) is TableVariable table)
			{
				variableSpace = table.ToVariableSubspace(variableSpace);
			}

			// A template that is one expression takes that expression's return variable; any other
			// template is treated as a text value named "_".
			if (template.IsSingleExpression(out FlowExpression expression))
			{
				return expression.TryGetReturnVariableOrNull(variableSpace, modules);
			}

			return new SimpleVariable("_", SimpleType.Text, false);
		}


		public static bool IsValidImageSource(
			this FlowTextTemplate template,
			IVariableSpace variableSpace)
		{
			var variablesAsSimpleEnvironment = new VariableSpaceEnvironment(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
			// A single expression may be text, binary, or a record with a suitable binary or url
			// member; any other template needs every expression showable and free of error-level
			// type errors.
			if(template.IsSingleExpression(out FlowExpression expression))
			{
				var env = new VariableSpaceEnvironment(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
				var type = TypeChecker.Check(expression, env, EmptyEnvironment<IModule<Symbol>>.Instance).Type;

				return
					type.IsTextOrUnknownPrimitive() // ...is text
					|| type.IsBinary() //... or binary. Those are always considered valid as inline source
					||

					(type.IsRecord(out IComplexContents contents)
					&&
					(IsBinaryRecord(contents)
					 || IsUrlRecord(contents))); // or the entry is a record of type Binary or Url respectively
			}

			return template.AllExpressions.Select(e => TypeChecker.Check(e, variablesAsSimpleEnvironment, EmptyEnvironment<IModule<Symbol>>.Instance))
					.ToList()
					.All(res => res.Type.IsShowable() && res.Errors.All(error => error.Item.Level != global::Engine.Scripting2.Typing.ErrorLevel.Error));
		}

		private static bool IsBinaryRecord(IComplexContents contents)
		{
			// SelectOrFalse gives false when the record has no member of this name.
			return contents.Member("binary")
				.SelectOrFalse(x => x.IsBinary()
				|| x.IsUnknownPrimitive());
		}

		private static bool IsUrlRecord(IComplexContents contents)
		{
			return contents.Member("url")
				.SelectOrFalse(x => x.IsTextOrUnknownPrimitive());
		}
	}
}
