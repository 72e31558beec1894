/*
 * Syntax node for a possibly generic function type. Interpret interprets each parameter type, then
 * the return type, and passes them with the type argument names to FunctionType.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

internal sealed class FunctionTypeExpression : TypeExpression
{
    public FunctionTypeExpression(IReadOnlyList<Located<string>> typeArguments, IReadOnlyList<Located<FunctionArgument<TypeExpression>>> arguments, Located<TypeExpression> returnType)
    {
        this.TypeArguments = typeArguments;
        this.Arguments = arguments;
        this.ReturnType = returnType;
    }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Function;

    public IReadOnlyList<Located<string>> TypeArguments { get; }

    public IReadOnlyList<Located<FunctionArgument<TypeExpression>>> Arguments { get; }

    public Located<TypeExpression> ReturnType { get; }

    public override T Interpret<T>(ITypeInterpreter<T> interpreter)
    {
        // Type arguments are bound only when there are any, so parameter and return types can
        // refer to them; with none, the same interpreter is reused.
        var interpreterWithTypeArguments = this.TypeArguments.Any() 
            ? interpreter.WithTypeArguments(this.TypeArguments) 
            : interpreter;

        var arguments = new List<Located<FunctionArgument<T>>>(this.Arguments.Count);

        for (int i = 0; i < this.Arguments.Count; i++)
        {
            var argument = this.Arguments[i];

            arguments.Add(argument.Replace(new FunctionArgument<T>(argument.Item.Name, argument.Item.Type.Replace(argument.Item.Type.Item.Interpret(interpreterWithTypeArguments)))));
        }
        // FunctionType is called on the original interpreter, not the one carrying the type
        // arguments, which are passed to it explicitly instead.
        return interpreter.FunctionType(this.TypeArguments, arguments, this.ReturnType.Replace(this.ReturnType.Item.Interpret(interpreterWithTypeArguments)));
    }
}
