/*
 * Wraps a script boolean as a primitive runtime Value. It hands its raw bool to either kind of
 * visitor, converts only to a bool, and types itself as Tau.Boolean, with boolean literal types
 * checked by exact value.
 */
namespace Engine.Scripting2.Runtime.Values;

internal sealed class BooleanValue(bool value) : Value
{
    private readonly bool _value = 
        value;

    public bool Value =>
        _value;

    public override bool IsBoolean(out bool boolean)
    {
        boolean =
            _value;

        return true;
    }

    public override bool IsPrimitive() =>
        true;

    public override T Accept<T>(IValueVisitor<T> visitor)
    {
        return visitor.Visit(
            _value);
    }

    public override T Accept<T>(ITopDownValueVisitor<T> visitor)
    {
        return visitor.Visit(
            _value);
    }

    internal override Maybe<bool> ToBoolean() =>
        _value;

    internal override Maybe<decimal> ToNumber() =>
        Maybe.None;

    internal override Maybe<Record> ToRecord() =>
        Maybe.None;

    internal override Maybe<Sequence> ToSequence() =>
        Maybe.None;

    internal override Maybe<string> ToText() =>
        Maybe.None;

    internal override Maybe<IFunctionImplementation> ToFunction() =>
        Maybe.None;

    internal override Maybe<DateTimeOffset> ToDateTime() =>
        Maybe.None;

    internal override Maybe<Binary> ToBinary() =>
        Maybe.None;

    internal override Maybe<Queryable> ToQueryable() =>
        Maybe.None;

    public override ValueTask<Tau> ToType() =>
        new(
            Tau.Boolean);

    /// <summary>
    /// A boolean literal type matches only the identical value, so true checked against literal
    /// false gives false. Any other type falls back to asking whether Boolean satisfies it with
    /// implicit conversion allowed.
    /// </summary>
    public override ValueTask<bool> Satisfies(
        Tau type) => 
        type.IsBooleanLiteral(out var value)
            ? new(_value == value)
            : new(
                Tau.Boolean.Satisfies(
                    type,
                    allowImplicitConversion: true));
}
