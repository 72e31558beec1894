/*
 * Wraps a Queryable as a non-primitive Value that can be read back only through IsQueryable or
 * ToQueryable. Visiting it with either visitor kind throws a ScriptException with no source
 * location, and its type check answers false.
 */
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Runtime.Values;

internal class QueryableValue(
    Queryable queryable) : 
    Value
{
    public Queryable Queryable { get; } =
        queryable;

    public override T Accept<T>(
        IValueVisitor<T> visitor) =>
        throw new ScriptException(
            Located.Nonlocated("Queryable values cannot be processed in this context."));

    public override T Accept<T>(
        ITopDownValueVisitor<T> visitor) =>
        throw new ScriptException(
            Located.Nonlocated("Queryable values cannot be processed in this context."));

    public override bool IsQueryable(
        [NotNullWhen(true)] out Queryable? queryable)
    {
        queryable =
            Queryable;

        return 
            true;
    }

    public override bool IsPrimitive() =>
        false;

    internal override Maybe<Binary> ToBinary() =>
        Maybe.None;

    internal override Maybe<bool> ToBoolean() =>
        Maybe.None;

    internal override Maybe<DateTimeOffset> ToDateTime() =>
        Maybe.None;

    internal override Maybe<IFunctionImplementation> ToFunction() =>
        Maybe.None;

    internal override Maybe<decimal> ToNumber() =>
        Maybe.None;

    internal override Maybe<Record> ToRecord() =>
        Maybe.None;

    internal override Maybe<Sequence> ToSequence() =>
        Maybe.None;

    internal override Maybe<string> ToText() =>
        Maybe.None;

    internal override Maybe<Queryable> ToQueryable() =>
        Queryable;

    /// <summary>
    /// Returns false for every type, so a queryable never passes a Satisfies check, whatever it is
    /// compared against.
    /// </summary>
    public override ValueTask<bool> Satisfies(
        Tau type) =>
        new(false);

    /// <summary>
    /// The type has two parts: the type of a record value built from the translation's dictionary
    /// form, and a record type made from the row type.
    /// </summary>
    public override async ValueTask<Tau> ToType() =>
        Tau.Queryable(
            await Value
                .Record(
                    Queryable
                        .Translation
                        .ToDictionary())
                .ToType(),
            Tau.Record(
                Queryable.RowType));
}
