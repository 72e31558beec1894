/*
 * Abstract rule that renders itself as a flow script expression and reports its kind; the
 * XmlInclude attributes let the serializer write and read both listed subclasses through this base
 * type.
 */
using System;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using System.Xml.Serialization;
using System.ComponentModel;

namespace ElbeRix.Flow.Designer.Rules
{
	[Serializable]
	[XmlInclude(typeof(ScriptExpressionRule))]
	[XmlInclude(typeof(SimplifiedRule))]
	public abstract class FlowRule
	{
		public abstract string ToFlowScriptExpression();
		public abstract FlowRuleType Type { get; }
	}
}
