/*
 * Rule kinds: a script expression or a simplified rule.
 */
namespace ElbeRix.Flow.Designer.Rules
{
    public enum FlowRuleType
    {
        ScriptExpression,
        Simplified
    }
}
