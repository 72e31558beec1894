using ElbeRix.Flow.Engine.Scripting;

namespace ElbeRix.Flow.Engine.Rule
{
    /// <summary>
    /// The condition of a decision branch or an assertion, as one script expression that gives a
    /// boolean. RuleSet.No holds no condition.
    /// </summary>
    public class RuleSet
    {
        public static readonly RuleSet No = new RuleSet(string.Empty);

        public RuleSet(string expression)
        {
            Expression = new FlowScriptExpression(expression);
        }

        public FlowScriptExpression Expression { get; }

        public bool IsEmpty => Expression.Code.Trim().Length == 0;
    }
}
