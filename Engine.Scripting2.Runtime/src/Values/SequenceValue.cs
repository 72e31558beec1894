/*
 * Wraps a Sequence as a runtime value whose rows are read as an async stream, or as a list when
 * the sequence is already materialized. Apart from ToSequence, the conversions yield nothing.
 * Typing and type checks enumerate the rows: ToType joins every row's type, and Satisfies tests
 * each row against a sequence's element type.
 */
using Engine.Scripting2.Typing;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime.Values;

internal sealed class SequenceValue(Sequence sequence) : Value
{
    private readonly Sequence _sequence = sequence;

    public Sequence Sequence => _sequence;

    /// <summary>
    /// Each row is visited first and the visitor receives the lazily projected results, so row
    /// visits run only as the visitor enumerates them.
    /// </summary>
    public override T Accept<T>(IValueVisitor<T> visitor) => visitor.Visit(_sequence.Rows().Select(v => v.Accept(visitor)), _sequence.ElementType);
    /// <summary>
    /// A top-down visitor gets the materialized list when one exists, avoiding another pass over
    /// the rows; otherwise it gets the unvisited row stream.
    /// </summary>
    public override T Accept<T>(ITopDownValueVisitor<T> visitor) =>
        _sequence.IsMaterialized(out var values)
            ? visitor.Visit(values, _sequence.ElementType)
            : visitor.Visit(_sequence.Rows(), _sequence.ElementType);

    public override bool IsSequence() => true;
    public override bool IsSequence(
        [NotNullWhen(true)]
        out IAsyncEnumerable<Value> values)
    {
        values = _sequence.Rows();
        return true;
    }
    public override bool IsMaterializedSequence(
        [NotNullWhen(true)]
        out IReadOnlyList<Value> values) => _sequence.IsMaterialized(out values);
    public override bool IsPrimitive() => false;
    internal override Maybe<bool> ToBoolean() => Maybe.None;
    internal override Maybe<decimal> ToNumber() => Maybe.None;
    internal override Maybe<Record> ToRecord() => Maybe.None;
    internal override Maybe<Binary> ToBinary() => Maybe.None;
    internal override Maybe<string> ToText() => Maybe.None;
    internal override Maybe<DateTimeOffset> ToDateTime() => Maybe.None;
    internal override Maybe<Sequence> ToSequence() => _sequence;
    internal override Maybe<Queryable> ToQueryable() => Maybe.None;
    internal override Maybe<IFunctionImplementation> ToFunction() => Maybe.None;
    /// <summary>
    /// Folds every row's type into the accumulator starting from Any, falling back to Unknown where
    /// a join fails; an empty sequence therefore yields a sequence of Any.
    /// </summary>
    public override async ValueTask<Tau> ToType() => Tau.Sequence(
        await _sequence.Rows().AggregateAsync(
            Tau.Any,
            async (x, y, _) => Tau.Join(await y.ToType(), x).Otherwise(Tau.Unknown)));

    public override async ValueTask<bool> Satisfies(Tau type)
    {
        // Unknown and Any accept everything; then a union passes if any alternative does, and a
        // sequence type needs every row to satisfy its element type, so an empty sequence
        // satisfies any sequence type.
        if (type.IsUnknown() || type.IsAny())
            return true;
        else if (type.TraverseNullable().IsUnion(out var alternatives) && await alternatives.ToAsyncEnumerable().AnyAsyncWithoutCancellation(Satisfies))
            return true;
        else if (type.TraverseNullable().IsSequence(out var el) &&
            await _sequence.Rows().AllAsync(async (row, _) => await row.Satisfies(el)))
            return true;
        else
            return false;
    }
}
