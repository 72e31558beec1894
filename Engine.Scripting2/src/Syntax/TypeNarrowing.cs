/*
 * Syntax node pairing a value with a type expression and a negation flag, all forwarded to the
 * interpreter's TypeNarrowing case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

internal sealed class TypeNarrowing : SynExpr
{
    public TypeNarrowing(Located<ISynExpr> value, Located<TypeExpression> typeExpression, bool isNegated)
    {
        Value = value;
        TypeExpression = typeExpression;
        IsNegated = isNegated;
    }

    public Located<ISynExpr> Value { get; }

    public Located<TypeExpression> TypeExpression { get; }

    /// <summary>
    /// One node type serves both forms, and this flag alone tells the interpreter which one it has.
    /// </summary>
    public bool IsNegated { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.TypeNarrowing(context, Value, TypeExpression, IsNegated);
}
