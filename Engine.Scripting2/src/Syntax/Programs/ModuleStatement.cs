/*
 * Syntax node for a named module whose body is a located nested program. Interpreting it calls
 * DefineModule, and its expressions are those of the body.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Tooling;

namespace Engine.Scripting2.Syntax.Programs;

internal class ModuleStatement : Statement
{
    public ModuleStatement(Located<string> name, Located<Program> body)
    {
        Name = name;
        Body = body;
    }

    /// <summary>
    /// Nested statements are not listed, so Program.AllStatements stops at module boundaries.
    /// </summary>
    public override IEnumerable<IStatement> AllStatements => [];

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.DefineModule(context, Name, Body);

    public override IEnumerable<ISynExpr> AllExpressions => Body.Item.AllExpressions;

    public Located<string> Name { get; }
    public Located<Program> Body { get; }
}
