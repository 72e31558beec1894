/*
 * A rule written directly as flow script text; the stored expression is returned unchanged, so it
 * is parsed and checked only by callers.
 */
using System;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;

namespace ElbeRix.Flow.Designer.Rules
{
	[Serializable]
	public class ScriptExpressionRule : FlowRule
	{
		public string Expression { get; set; }
		
		public override string ToFlowScriptExpression()
		{
			return Expression;
		}

		public override FlowRuleType Type => FlowRuleType.ScriptExpression;
	}
}
