/*
 * Base for statement nodes. Each node exposes its expressions and nested statements, and its
 * Interpret method dispatches to the matching interpreter method.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax.Programs;

internal abstract class Statement : IStatement
{
    public abstract IEnumerable<ISynExpr> AllExpressions { get; }

    public abstract IEnumerable<IStatement> AllStatements { get; }

    public abstract T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter);
}
