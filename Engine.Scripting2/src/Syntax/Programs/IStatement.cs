/*
 * A statement dispatches itself to an IProgramInterpreter and exposes the expressions and
 * statements it contains for enumeration.
 */
namespace Engine.Scripting2.Syntax.Programs;

public interface IStatement
{
    T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter);
    IEnumerable<ISynExpr> AllExpressions { get; }
    IEnumerable<IStatement> AllStatements { get; }
}
