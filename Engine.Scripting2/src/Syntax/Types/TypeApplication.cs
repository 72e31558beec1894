/*
 * Syntax node for a possibly qualified, possibly generic type name: a qualified first part, an
 * optional dot and second part, and type arguments. Interpret interprets each argument in order
 * and passes the name parts untouched to TypeApplication.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

public sealed class TypeApplication : TypeExpression
{
    public TypeApplication(
        QualifiedTypeName firstPart,
        Maybe<Location> dot,
        Maybe<Located<string>> secondPart,
        IReadOnlyList<Located<TypeExpression>> arguments)
    {
        FirstPart = firstPart;
        Dot = dot;
        SecondPart = secondPart;
        Arguments = arguments;
    }

    public QualifiedTypeName FirstPart { get; }

    public Maybe<Location> Dot { get; }

    public Maybe<Located<string>> SecondPart { get; }

    public IReadOnlyList<Located<TypeExpression>> Arguments { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Term;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter)
    {
        // With no arguments, a shared empty array is passed so no list is allocated; the callback
        // gets the same parameters in both cases.
        if (this.Arguments.Count == 0)
        {
            return interpreter.TypeApplication(this.FirstPart, this.Dot, this.SecondPart, Array.Empty<Located<T>>());
        }

        var args = new List<Located<T>>(this.Arguments.Count);

        for (int i = 0; i < this.Arguments.Count; i++)
        {
            var argument = this.Arguments[i];
            args.Add(argument.Replace(argument.Item.Interpret(interpreter)));
        }

        return interpreter.TypeApplication(
            this.FirstPart,
            this.Dot,
            this.SecondPart,
            args);
    }
}
