using System;
using System.Linq;

namespace ElbeRix.Flow.Engine.Scripting
{
    /// <summary>
    /// The source text of one script expression of a workflow (a rule, an offline script, the
    /// inside of a template's braces).
    /// </summary>
    [Serializable]
    public class FlowScriptExpression
    {
        public FlowScriptExpression(string code)
        {
            Code = code ?? string.Empty;
        }

        public string Code { get; }

        public override string ToString() => Code;

        /// <summary>
        /// True when the code only names a variable, or a member path in one ("order.id").
        /// </summary>
        public bool IsSingleVariable =>
            Code.Trim().Length > 0 && Code.Trim().Split('.').All(p => Model.Variables.WorkflowVariable.IsValidVariableName(p.Trim(), true));

        /// <summary>
        /// True for a word of the script language that is well formed as a name but reserved, so
        /// that it cannot name a variable.
        /// </summary>
        public static bool IsReservedKeyword(string word) =>
            Model.Variables.WorkflowVariable.IsValidVariableName(word, true) &&
            !Model.Variables.WorkflowVariable.IsValidVariableName(word, false);
    }
}
