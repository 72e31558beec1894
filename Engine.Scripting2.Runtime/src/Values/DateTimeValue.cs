/*
 * Holds a DateTimeOffset as a primitive runtime Value that converts only to a date-time, visits as
 * its raw value and types as Tau.DateTime. Equality and hashing go through the wrapped offset, so
 * two instances holding the same moment compare equal.
 */
namespace Engine.Scripting2.Runtime.Values;

internal sealed class DateTimeValue(
    DateTimeOffset value) : 
    Value
{
    private readonly DateTimeOffset _value =
        value;

    public DateTimeOffset Value =>
        _value;

    public override T Accept<T>(
        IValueVisitor<T> visitor) => 
        visitor.Visit(
            _value);

    public override T Accept<T>(
        ITopDownValueVisitor<T> visitor) => 
        visitor.Visit(
            _value);

    public override bool IsDateTime(
        out DateTimeOffset datetime)
    {
        datetime =
            _value;

        return 
            true;
    }

    public override bool IsPrimitive() =>
        true;

    internal override Maybe<bool> ToBoolean() =>
        Maybe.None;

    internal override Maybe<decimal> ToNumber() =>
        Maybe.None;

    internal override Maybe<Binary> ToBinary() =>
        Maybe.None;

    internal override Maybe<Record> ToRecord() =>
        Maybe.None;

    internal override Maybe<Sequence> ToSequence() =>
        Maybe.None;

    internal override Maybe<string> ToText() =>
        Maybe.None;

    internal override Maybe<Queryable> ToQueryable() =>
        Maybe.None;

    internal override Maybe<IFunctionImplementation> ToFunction() =>
        Maybe.None;

    internal override Maybe<DateTimeOffset> ToDateTime() =>
        _value;

    public override ValueTask<Tau> ToType() =>
        new(
            Tau.DateTime);

    /// <summary>
    /// DateTimeOffset equality compares the UTC instant, so 10:00+02:00 and 08:00+00:00 are equal
    /// here even though their offsets differ; GetHashCode below also goes by the instant, which
    /// keeps the two consistent as dictionary keys.
    /// </summary>
    public override bool Equals(
        object? obj) =>
        obj is DateTimeValue other && 
        other._value == _value;

    public override int GetHashCode() =>
        _value.GetHashCode();

    /// <summary>
    /// The type check defers entirely to Tau.DateTime with implicit conversion allowed.
    /// </summary>
    public override async ValueTask<bool> Satisfies(
        Tau type) =>
        (await ToType())
            .Satisfies(
                type,
                allowImplicitConversion: true);
}
