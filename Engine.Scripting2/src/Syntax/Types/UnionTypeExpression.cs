/*
 * Syntax node for a union of type cases at Union precedence; Interpret maps each case through the
 * interpreter and hands the resulting sequence to Union.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

internal sealed class UnionTypeExpression : TypeExpression 
{
    public UnionTypeExpression(IReadOnlyCollection<Located<TypeExpression>> cases)
    {
        Cases = cases;
    }

    public IReadOnlyCollection<Located<TypeExpression>> Cases { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Union;

    /// <summary>
    /// Select is lazy, so cases are interpreted only as Union enumerates the sequence, and again on
    /// each further enumeration.
    /// </summary>
    public override T Interpret<T>(ITypeInterpreter<T> interpreter)
        => interpreter.Union(Cases.Select(c => c.Replace(c.Item.Interpret(interpreter))));
}
