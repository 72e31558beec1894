using System;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Scripting;

namespace ElbeRix.Flow.Designer.Rules
{
	/// <summary>
	/// Comparison rule built from a left variable, an operator and either a variable or a literal
	/// on the right.
	/// </summary>
	[Serializable]
	public class SimplifiedRule : FlowRule
	{
		public enum SimplifiedRuleOperator
		{
			/// <summary>
			/// No operator is specified
			/// </summary>
			[Description("(Operator)")]
			None = 0,

			/// <summary>
			/// The left operand '=' the right operand
			/// </summary>
			[Description("=")]
			Equals = 1,

			/// <summary>
			/// the left operand must not equal the right operand
			/// </summary>
			[Description("!=")]
			NotEquals = 2,

			/// <summary>
			/// the left operand is greater than the right operand
			/// </summary>
			[Description(">")]
			GreaterThan = 3,

			/// <summary>
			/// the left operand is less than  the right operand
			/// </summary>
			[Description("<")]
			LessThan = 4,

			/// <summary>
			/// the left operand must be greater than or equal to the right operand
			/// </summary>
			[Description(">=")]
			GreaterThanOrEquals = 5,

			/// <summary>
			/// the left operand must be less than  or equal to the right operand
			/// </summary>
			[Description("<=")]
			LessThanOrEquals = 6,

			/// <summary>
			/// The left operand must equal true. 
			/// </summary>
			[Description("is True")]
			IsTrue = 100,

			/// <summary>
			/// The left operand must equal false.
			/// </summary>
			[Description("is False")]
			IsFalse = 101,

			/// <summary>
			/// The left operand must be empty. i.e. in workflow script = "";
			/// </summary>
			[Description("is Empty")]
			IsNull = 102,

			/// <summary>
			/// The left operand must not be empty. i.e. For workflow script != "";
			/// </summary>
			[Description("is not Empty")]
			IsNotNull = 103,

			/// <summary>
			/// The left operand must equal null. This is different from an empty string and is used
			/// when the left operand is a binary.
			/// </summary>
			[Description("is Null")]
			IsEqualToNull = 104,

			/// <summary>
			/// The left operand must not equal null. This is different from an empty string and is used
			/// when the left operand is a binary.
			/// </summary>
			[Description("is not Null")]
			IsNotEqualToNull = 105,

			/// <summary>
			/// The left operand must be empty (contain zero rows) when the left operand is a table
			/// </summary>
			[Description("is Empty")]
			IsEmpty = 1000,

			/// <summary>
			/// The left operand must not be empty (contain at least one row) when the left operand is a table
			/// </summary>
			[Description("is not Empty")]
			IsNotEmpty = 1001,

			/// <summary>
			/// Left operand must contain exactly one row.
			/// </summary>
			[Description("is Single Row")]
			IsSingle = 1002,
		}

		public DesignerVariableUsage LeftOperandVariableUsage { get; set; }
		public SimplifiedRuleOperator Operator { get; set; } = SimplifiedRuleOperator.None;
		public DesignerVariableUsage RightOperandVariableUsage { get; set; }
		public string RightOperandLiteral { get; set; }
		/// <summary>
		/// A non-null literal, even an empty one, takes precedence over RightOperandVariableUsage.
		/// </summary>
		public bool IsRightOperandLiteral => RightOperandLiteral != null;
		
		public override FlowRuleType Type => FlowRuleType.Simplified;
		
		public override string ToFlowScriptExpression()
		{
			switch (Operator)
			{
				case SimplifiedRuleOperator.Equals:
					return LeftOperandVariableUsage.ToString() + " = " + RightOperandAsFlowScriptString() + "";
				case SimplifiedRuleOperator.NotEquals:
					return LeftOperandVariableUsage.ToString() + " != " + RightOperandAsFlowScriptString() + "";
				case SimplifiedRuleOperator.IsTrue:
					// Double negation coerces the operand to a boolean, so the rule holds only
					// when the value is truthy.
					return "not not " + LeftOperandVariableUsage.ToString() + "";
				case SimplifiedRuleOperator.IsFalse:
					return "not " + LeftOperandVariableUsage.ToString() + "";
				case SimplifiedRuleOperator.GreaterThan:
					return LeftOperandVariableUsage.ToString() + " > " + RightOperandAsFlowScriptString() +"";
				case SimplifiedRuleOperator.LessThan:
					return LeftOperandVariableUsage.ToString() + " < " + RightOperandAsFlowScriptString()+"";
				case SimplifiedRuleOperator.LessThanOrEquals:
					return LeftOperandVariableUsage.ToString() + " <= " + RightOperandAsFlowScriptString() + "";
				case SimplifiedRuleOperator.GreaterThanOrEquals:
					return LeftOperandVariableUsage.ToString() + " >= " + RightOperandAsFlowScriptString() + "";

				case SimplifiedRuleOperator.IsEmpty:
					return "not any(" + LeftOperandVariableUsage.ToString() + ")";
				case SimplifiedRuleOperator.IsNotEmpty:
					return "any(" + LeftOperandVariableUsage.ToString() + ")";
				case SimplifiedRuleOperator.IsSingle:
					// True only for exactly one row. Zero rows and several rows both fail.
					return "count(" + LeftOperandVariableUsage.ToString() + ") = 1";

				case SimplifiedRuleOperator.IsNull:
					// "Empty" here compares with the empty string, unlike IsEqualToNull which
					// compares with null.
					return LeftOperandVariableUsage?.ToString() + " = ''";
				case SimplifiedRuleOperator.IsNotNull:
					return LeftOperandVariableUsage?.ToString() + " != ''";
				case SimplifiedRuleOperator.IsEqualToNull:
					return LeftOperandVariableUsage?.ToString() + " = null";
				case SimplifiedRuleOperator.IsNotEqualToNull:
					return LeftOperandVariableUsage?.ToString() + " != null";

				default:
					// None and any undefined value have no expression form, so a rule must pick an
					// operator before it is compiled.
					throw new InvalidOperationException();
			}
		}

		private string RightOperandAsFlowScriptString()
		{
			if (IsRightOperandLiteral)
			{
				// The literal is emitted as a quoted primitive with backslashes and inner double quotes escaped.
				// For example, the literal a"b becomes identity<primitive>("a\"b").
				return $"identity<primitive>(\"{RightOperandLiteral.Replace("\\", "\\\\").Replace("\"", "\\\"")}\")";
			}
			else
			{
				return RightOperandVariableUsage.ToString();
			}
		}

		/// <summary>
		/// Returns the relevant operators for a <see cref="VariableUsage"/> for selection in a GUI
		/// </summary>
		/// <param name="variableUsage"></param>
		/// <returns></returns>
		public static IEnumerable<SimplifiedRuleOperator> GetApplicableOperators(VariableUsage variableUsage)
		{
			if(variableUsage == null)
			{
				return Enumerable.Empty<SimplifiedRuleOperator>();
			}
			if(variableUsage.ExpectedType == WorkflowVariable.VariableType.Table 
				|| variableUsage.ExpectedType == WorkflowVariable.VariableType.Any)
			{
				// Table and Any operands get only the table operators from 1000 up, plus None.
				// Every other type gets everything below 1000, which includes None. The numeric
				// ranges of the enum values decide this grouping, so new operators must be
				// numbered to fit it.
				return Enum.GetValues(typeof(SimplifiedRuleOperator)).Cast<int>()
					.Where(i => i >= (int)SimplifiedRuleOperator.IsEmpty || i == 0)
					.Select(i => (SimplifiedRuleOperator) i);
			}
			else
			{
				return Enum.GetValues(typeof(SimplifiedRuleOperator)).Cast<int>()
					.Where(i => i < (int)SimplifiedRuleOperator.IsEmpty)
					.Select(i => (SimplifiedRuleOperator) i);
			}
		}

		public static bool IsBinaryOperator(SimplifiedRuleOperator op)
		{
			// Values between 1 and 99 take a right operand. Values from 100 up act on the left
			// operand alone.
			return (int)op < (int)SimplifiedRuleOperator.IsTrue
				&& op != SimplifiedRuleOperator.None;
		}
	}
}
