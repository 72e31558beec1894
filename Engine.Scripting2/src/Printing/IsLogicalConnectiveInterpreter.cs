/*
 * Reports whether an expression is a logical and or or: those two handlers return true, and every
 * other kind is left to the base, which is built with false and a function returning false.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Printing;

internal sealed class IsLogicalConnectiveInterpreter
    : DefaultExpressionInterpreter<bool, Unit>
{
    public static IsLogicalConnectiveInterpreter Instance { get; } = new();

    private IsLogicalConnectiveInterpreter() : base(
        false, (_, _) => false)
    {
    }

    public override bool And(
        Unit context,
        Located<ISynExpr> left,
        Located<ISynExpr> right) => true;

    public override bool Or(
        Unit context,
        Located<ISynExpr> left,
        Located<ISynExpr> right) => true;
}
