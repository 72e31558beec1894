/*
 * Holds one clause: an update expression that is not located, an optional located predicate, and a
 * flag marking the clause as the default case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

public sealed class WithClause
{
    public WithClause(ISynExpr update, Maybe<Located<ISynExpr>> predicate, bool isDefaultCase)
    {
        Update = update;
        Predicate = predicate;
        IsDefaultCase = isDefaultCase;
    }

    public ISynExpr Update { get; }

    public Maybe<Located<ISynExpr>> Predicate { get; }

    public bool IsDefaultCase { get; }
}
