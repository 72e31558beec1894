/*
 * Holds one sort key: a field expression, which is not located, and an optional sort direction.
 */
namespace Engine.Scripting2.Syntax;

public sealed class SynOrderByField
{
    public SynOrderByField(ISynExpr field, Maybe<SortDirection> direction)
    {
        Direction = direction;
        Field = field;
    }

    public ISynExpr Field { get; }

    public Maybe<SortDirection> Direction { get; }
}
