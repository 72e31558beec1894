/*
 * Syntax node for a record literal with an optional type application and its fields. It also holds
 * a lazily built map from each label to its index, and all three go to the interpreter's
 * RecordLiteral case.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

using System.Collections.Frozen;
using System.Collections.Generic;

internal sealed class SynRecordLiteral : SynExpr
{
    public SynRecordLiteral(Maybe<Located<TypeApplication>> typeApplication, IReadOnlyList<Located<SynRecordField>> fields)
    {
        TypeExpression = typeApplication;
        Fields = fields;
        // The map is built the first time Value is read, not here.
        Positions = new(() => CreatePositions(fields));
    }

    private static FrozenDictionary<string, int> CreatePositions(IReadOnlyList<Located<SynRecordField>> fields)
    {
        var positions = new Dictionary<string, int>();
        var i = 0;
        foreach (var field in fields)
        {
            // A repeated label overwrites its earlier index, so labels a, b, a give a to 2 and b
            // to 1.
            positions[field.Item.Label.Item] = i;
            i++;
        }

        return positions.ToFrozenDictionary();
    }

    public Lazy<IReadOnlyDictionary<string, int>> Positions { get; }

    public Maybe<Located<TypeApplication>> TypeExpression { get; }

    public IReadOnlyList<Located<SynRecordField>> Fields { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.RecordLiteral(context, TypeExpression, Fields, Positions);
}
