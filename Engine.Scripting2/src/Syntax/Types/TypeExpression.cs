/*
 * Base for type syntax nodes: each interprets itself through an ITypeInterpreter and reports its
 * precedence.
 */
namespace Engine.Scripting2.Syntax.Types;

public abstract class TypeExpression
{
    public abstract T Interpret<T>(ITypeInterpreter<T> interpreter);

    internal abstract TypeExpressionPrecedence Predecence { get; }

    public virtual bool IsDeferred => false;
}
