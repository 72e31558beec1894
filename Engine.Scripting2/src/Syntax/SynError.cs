/*
 * Node wrapping a located message expression for the interpreter's Error. MapChildren maps that
 * single child into a new node.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynError
	: SynExpr
{
	public SynError(Located<ISynExpr> message)
	{
		Message = message;
	}

	public Located<ISynExpr> Message { get; }

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.Error(context, Message);

	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynError(await f(Message));
	}
}
