/*
 * Joins an ordered list of rules under one relation into a single flow script condition.
 * FindProblems parses each rule's own text and collects its type problems, while GetOutput
 * type-checks the joined condition under the assumption that it holds, to learn which variables it
 * yields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Tracing;
using System.Linq;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Analysis;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Parsing;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.CanvasItems;

namespace ElbeRix.Flow.Designer.Rules
{
	[Serializable]
	public class FlowRuleCollection : IArrowConfiguration
	{
		public enum RuleRelation
		{
			All, Any, None
		}

		public FlowRuleCollection()
		{
			Rules = new List<FlowRule>();
		}
		
		public IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, ImageItem parent)
		{
			return Rules.SelectMany(r => FindProblems(r, variableSpace, modules, parent));
		}

		private IEnumerable<WorkflowProblem> FindProblems(FlowRule rule, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, ImageItem parent)
		{
			string expr = "";

			
			if (rule is ScriptExpressionRule sr) 
			{
				expr = sr.Expression;
			}
			else if(rule is SimplifiedRule)
			{
				expr = rule.ToFlowScriptExpression();
			}
			
			// Text that fails to parse yields no problems here.
			if(ExpressionParser.Instance.TryParse(expr, out var expression))
			{
				return expression.FindExpressionProblems(variableSpace, modules, parent);
			}

			return Enumerable.Empty<WorkflowProblem>();
		}
		
		
		public string ToFlowScriptExpression()
		{
			// With no rules the condition is simply true, which also keeps Aggregate from throwing
			// on an empty sequence.
			if (IsEmpty)
			{
				return "true";
			}

			string between = "";
			string prefix = "(";
			string postfix = ")";

			if (Relation == RuleRelation.Any)
			{
				between = " or ";
			}
			else if (Relation == RuleRelation.All)
			{
				between = " and ";
			}
			else if(Relation == RuleRelation.None)
			{
				// None is built as a conjunction of negations: rules a and b give (not (a)) and
				// (not (b)).
				prefix = "(not (";
				postfix = "))";
				between = " and ";
			}
			else
			{
				throw new ArgumentOutOfRangeException(nameof(Relation));
			}

			return Rules.Select(r => prefix + r.ToFlowScriptExpression() + postfix)
				.Aggregate((sum, next) => sum + between + next);
		}

		public WorkflowVariableCollection GetOutput(IVariableSpace variableSpace)
		{
			IEnvironment<Symbol> env = new VariableSpaceEnvironment(variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
			// AssumeTrue gives the environment under which the condition holds and a list of
			// names; each name found there becomes a variable of its type in that environment, and
			// Choose skips names that Get cannot find.
			IEnvironment<Symbol> newEnv = 
				TypeChecker.Check(ExpressionParser.Instance.ParseExpression(ToFlowScriptExpression()), env, (Tau)null).AssumeTrue(env, out IEnumerable<string> names);
			
			return new WorkflowVariableCollection(names
				.Choose(n => newEnv.Get(n).Select(t => t.Type.ToVariable(n))));
		}
		
		public bool IsEmpty => !Rules.Any();
		public List<FlowRule> Rules { get; set; }
		public RuleRelation Relation { get; set; }
	}
}
