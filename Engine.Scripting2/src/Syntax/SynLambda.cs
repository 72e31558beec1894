/*
 * Syntax node for a function literal. It holds the located argument list, any type arguments, a
 * flag passed on as self and the body program, and forwards all of them to the interpreter's
 * Lambda case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using System.Collections.Generic;

internal sealed class SynLambda : SynExpr
{
    /// <summary>
    /// The whole list is kept located, so the interpreter receives the span of the full argument
    /// list. Arguments exposes only the inner list.
    /// </summary>
    private readonly Located<IReadOnlyList<Located<SynFunctionArgument>>> _arguments;

    private readonly Program _body;

    private readonly bool _self;

    private readonly IReadOnlyList<Located<string>> _typeArguments;

    public SynLambda(
        Located<IReadOnlyList<Located<SynFunctionArgument>>> arguments,
        Program body,
        IReadOnlyList<Located<string>> typeArguments,
        bool isSelfFunction)
    {
        _arguments = arguments;
        _body = body;
        _self = isSelfFunction;
        _typeArguments = typeArguments;
    }

    public IReadOnlyList<Located<SynFunctionArgument>> Arguments => _arguments.Item;

    public Program Body => _body;

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Lambda(
            context,
            _arguments,
            _typeArguments,
            _self,
            _body);

    /// <summary>
    /// Returns this node unchanged, so a child rewrite never reaches the arguments or the body.
    /// </summary>
    public override ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) => new(this);
}
