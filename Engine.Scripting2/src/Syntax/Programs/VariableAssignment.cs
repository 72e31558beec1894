/*
 * Syntax node assigning an expression to a name, with an optional located set keyword.
 * Program.AssignsVariable finds these nodes through AllStatements.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax.Programs;

internal class VariableAssignment(
    Maybe<Located<Unit>> setKeyword,
    Located<string> name,
    Located<ISynExpr> value)
    : Statement
{
    public override IEnumerable<IStatement> AllStatements => [];

    /// <summary>
    /// Unit carries no value, so only the presence and position of the keyword matter.
    /// </summary>
    public Maybe<Located<Unit>> SetKeyword { get; } = setKeyword;

    public Located<string> Name { get; } = name;

    public Located<ISynExpr> Value { get; } = value;

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.VariableAssignment(context, SetKeyword, Name, Value);

    public override IEnumerable<ISynExpr> AllExpressions => Value.Item.Yield();
}
