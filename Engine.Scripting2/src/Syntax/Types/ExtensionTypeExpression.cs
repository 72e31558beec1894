/*
 * Type expression combining two located type expressions, ranked as a term.
 */
namespace Engine.Scripting2.Syntax.Types;

using Engine.Scripting2.Parsing;

internal sealed class ExtensionTypeExpression : TypeExpression
{
    public ExtensionTypeExpression(Located<TypeExpression> left, Located<TypeExpression> right)
    {
        Left = left;
        Right = right;
    }

    public Located<TypeExpression> Left { get; }

    public Located<TypeExpression> Right { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Term;

    /// <summary>
    /// Interprets the left side and then the right, keeping each location through Replace, so the
    /// type interpreter's Extension case receives finished results rather than syntax.
    /// </summary>
    public override T Interpret<T>(ITypeInterpreter<T> interpreter)
        => interpreter.Extension(
            Left.Replace(Left.Item.Interpret(interpreter)),
            Right.Replace(Right.Item.Interpret(interpreter)));
}
