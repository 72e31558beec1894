/*
 * Syntax node that opens a module by name. It carries no expressions or nested statements, and
 * interpreting it calls OpenModule with the located name.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Tooling;

namespace Engine.Scripting2.Syntax.Programs;

internal class OpenStatement(Located<string> moduleName) : Statement
{
    public override IEnumerable<IStatement> AllStatements => [];
    public override IEnumerable<ISynExpr> AllExpressions => Enumerable.Empty<ISynExpr>();
    public Located<string> ModuleName { get; } = moduleName;

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.OpenModule(context, ModuleName);
}
