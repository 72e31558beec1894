/*
 * Helpers over IStatement. IsReturn extracts a return's value by type test, and IsLogic runs the
 * HasLogicChecker interpreter with a unit context.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Tooling;

namespace Engine.Scripting2.Syntax.Programs;

public static class StatementExtensions
{
    public static bool IsReturn(this IStatement statement, out Located<ISynExpr> value)
    {
        if (statement is ReturnStatement returnStatement)
        {
            value = returnStatement.Value;
            return true;
        }
        value = default;
        return false;
    }

    public static bool IsLogic(this IStatement statement) => statement.Interpret(Unit.Instance, HasLogicChecker.Instance);
}
