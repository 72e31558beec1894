/*
 * Leaf node carrying a located type expression for the interpreter's Default. MapChildren returns
 * this node unchanged because the type expression is not an ISynExpr child.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

internal sealed class SynDefault
	: SynExpr
{
	public SynDefault(Located<TypeExpression> typeExpression)
	{
		TypeExpression = typeExpression;
	}

	public Located<TypeExpression> TypeExpression { get; }

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.Default(context, TypeExpression);

	public override ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
		=> new((ISynExpr)this);
}
