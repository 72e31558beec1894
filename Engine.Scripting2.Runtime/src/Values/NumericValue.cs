/*
 * Holds a script number as a decimal primitive Value that converts only to a number and types as
 * Tau.Number. Construction goes through Create, which hands out shared instances for small whole
 * numbers and new ones otherwise. Equals compares the decimals, so shared and new instances
 * holding the same number are equal.
 */
namespace Engine.Scripting2.Runtime.Values;

internal sealed class NumericValue : Value
{
    /// <summary>
    /// Range(-10, 210) starts at -10 and yields 210 integers, so the cache covers -10 through 199
    /// inclusive.
    /// </summary>
    private static readonly Dictionary<decimal, NumericValue> _dict =
        Enumerable
            .Range(-10, 210)
            .ToDictionary(
                n => (decimal)n,
                n => new NumericValue(
                    (decimal)n));

    public readonly decimal Value;

    NumericValue(
        decimal value) =>
        Value =
            value;

    /// <summary>
    /// The lookup uses decimal equality, so 7m or 7.00m returns the cached instance, whose Value is
    /// 7, while 200m or 0.5m allocates a new one.
    /// </summary>
    public static NumericValue Create(
        decimal value) =>
        _dict.TryGetValue(value, out var result)
            ? result
            : new NumericValue(value);

    public override T Accept<T>(
        IValueVisitor<T> visitor) => 
        visitor.Visit(
            Value);

    public override T Accept<T>(
        ITopDownValueVisitor<T> visitor) => 
        visitor.Visit(
            Value);

    public override bool IsNumber(
        out decimal number)
    {
        number = 
            Value;
        
        return 
            true;
    }

    public override bool IsPrimitive() =>
        true;

    internal override Maybe<bool> ToBoolean() =>
        Maybe.None;

    internal override Maybe<decimal> ToNumber() =>
        Value;

    internal override Maybe<Binary> ToBinary() =>
        Maybe.None;

    internal override Maybe<Record> ToRecord() =>
        Maybe.None;

    internal override Maybe<string> ToText() =>
        Maybe.None;

    internal override Maybe<DateTimeOffset> ToDateTime() =>
        Maybe.None;

    internal override Maybe<Sequence> ToSequence() =>
        Maybe.None;

    internal override Maybe<IFunctionImplementation> ToFunction() =>
        Maybe.None;

    internal override Maybe<Queryable> ToQueryable() =>
        Maybe.None;

    public override ValueTask<Tau> ToType() =>
        new(
            Tau.Number);

    public override bool Equals(
        object? obj) =>
        obj is NumericValue other && other.Value == Value;

    public override int GetHashCode() =>
        Value.GetHashCode();

    /// <summary>
    /// Ignores the stored number and asks only whether Number satisfies the type, with implicit
    /// conversion allowed.
    /// </summary>
    public override ValueTask<bool> Satisfies(
        Tau type) =>
        new(
            Tau.Number
                .Satisfies(
                    type,
                    allowImplicitConversion: true));
}
