/*
 * Every expression node can be handed to an IInterpreter with a context, and can rebuild itself by
 * asynchronously mapping each located child through a function.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

public interface ISynExpr
{
    T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context);
    ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f);
}
