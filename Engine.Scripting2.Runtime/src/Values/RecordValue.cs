/*
 * Wraps a Record as a non-primitive Value that converts only to that record. Visitors get it
 * either bottom-up, with each member already visited, or top-down, as the raw member dictionary.
 * Its type is a record type built from its members' types. Satisfies checks structure in this
 * order: unions, an optional bound on every member, then each member the target type declares,
 * recursing into member values.
 */
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime.Values;

internal sealed class RecordValue(
    Record record) : 
    Value
{
    private readonly Record _record =
        record;

    public Record Record =>
        _record;

    /// <summary>
    /// Select is deferred, so members are visited only as the visitor enumerates the pairs, and
    /// again on each re-enumeration.
    /// </summary>
    public override T Accept<T>(
        IValueVisitor<T> visitor) => 
        visitor.Visit(
            _record
                .Members
                .Select(
                    v => 
                        new KeyValuePair<string, T>(
                            v.Key,
                            v.Value.Accept(visitor))));

    public override T Accept<T>(
        ITopDownValueVisitor<T> visitor) => 
        visitor.Visit(
            _record.ToDictionary());

    public override bool IsRecord(
        [NotNullWhen(true)] out IReadOnlyDictionary<string, Value>? dictionary)
    {
        dictionary =
            _record
                .ToDictionary();

        return 
            true;
    }

    public override bool IsPrimitive() =>
        false;

    internal override Maybe<bool> ToBoolean() =>
        Maybe.None;

    internal override Maybe<decimal> ToNumber() =>
        Maybe.None;

    internal override Maybe<Record> ToRecord() =>
        _record;

    internal override Maybe<Binary> ToBinary() =>
        Maybe.None;

    internal override Maybe<string> ToText() =>
        Maybe.None;

    internal override Maybe<DateTimeOffset> ToDateTime() =>
        Maybe.None;

    internal override Maybe<Sequence> ToSequence() =>
        Maybe.None;

    internal override Maybe<Queryable> ToQueryable() =>
        Maybe.None;

    /// <summary>
    /// With an alias, the whole record is reachable under that one name; without one, the record's
    /// own members form the environment.
    /// </summary>
    public override IEnvironment<Value> ToEnvironment(
        in Maybe<string> alias) =>
        alias.TryGetValue(out var someAlias)
            ? new SingletonEnvironment<Value>(
                someAlias,
                this)
            : Record;

    internal override Maybe<IFunctionImplementation> ToFunction() =>
        Maybe.None;

    /// <summary>
    /// Member types are awaited one after another and collected by key.
    /// </summary>
    public override async ValueTask<Tau> ToType() =>
        Tau.Record(
            await _record
                .Members
                .ToAsyncEnumerable()
                .SelectAwaitWithoutCancellation(
                    async x => (
                        Key: x.Key,
                        Value: await x.Value.ToType()))
                .ToDictionaryAsync(
                    p => p.Key,
                    p => p.Value), false);

    // If the member is non-optional, fail unless it exists in the record and satisfies the type.
    // If the member is optional, pass if it does not exist in the record, or if it exists and satisfies the type.
    static async ValueTask<bool> MemberSatisfied(
        Tau memberType,
        bool memberIsOptional,
        Maybe<Value> memberValue) =>
        memberValue.TryGetValue(
            out var value)
            ? await value.Satisfies(memberType)
            : memberIsOptional;

    /// <summary>
    /// With no bound, every record passes. With a bound, each member must satisfy it, declared or
    /// not, and an empty record passes trivially.
    /// </summary>
    async ValueTask<bool> UpperboundSatisfied(
        Maybe<Tau> upperBound) =>
        upperBound.TryGetValue(
            out var ub)
                ? await _record
                    .Members
                    .ToAsyncEnumerable()
                    .AllAsync(
                        async (pair, _) =>
                            await pair
                                .Value
                                .Satisfies(ub))
                : true;

    public override async ValueTask<bool> Satisfies(
        Tau type)
    {
        // && binds tighter than ||, so this passes on Unknown, on Any, or on a union with a case
        // this record satisfies. The union is found after the nullable wrapper is stripped, and
        // each case is checked by recursing through Satisfies.
        if (type.IsUnknown() ||
            type.IsAny() ||
            type
                .TraverseNullable()
                .IsUnion(out var cases) &&
            await cases
                .ToAsyncEnumerable()
                .AnyAsyncWithoutCancellation(Satisfies))
            return
                true;

        // Members present in the record but absent from the type are ignored here, so {a: 1, b:
        // "x"} satisfies {a: Number} unless a member bound such as Number rejects b.
        if (type
            .TraverseNullable()
            .IsRecord(out var contents) &&
            await UpperboundSatisfied(contents.MemberUpperBound) &&
            await contents
                .Members
                .ToAsyncEnumerable()
                .AllAsync(
                    async (pair, _) =>
                        await MemberSatisfied(pair.Value, contents.IsOptional(pair.Key), _record.Member(pair.Key))))
            return 
                true;

        return
            false;
    }

    public static Value Empty { get; } =
        CreateRecord(Record.Empty);
}
