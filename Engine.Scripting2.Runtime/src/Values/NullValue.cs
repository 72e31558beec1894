/*
 * Represents the script null as one shared primitive Value. The private constructor leaves
 * Instance as the only object of this type, every conversion yields None, and both visitor kinds
 * are sent to VisitNull instead of a Visit overload.
 */
namespace Engine.Scripting2.Runtime.Values;

internal sealed class NullValue : Value
{
    private NullValue() { }

    public override T Accept<T>(
        IValueVisitor<T> visitor) =>
        visitor.VisitNull();

    public override T Accept<T>(
        ITopDownValueVisitor<T> visitor) =>
        visitor.VisitNull();

    public override bool IsPrimitive() =>
        true;

    public override ValueTask<Tau> ToType() =>
        new(
            Tau.Null);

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

    internal override Maybe<Queryable> ToQueryable() =>
        Maybe.None;

    internal override Maybe<string> ToText() =>
        Maybe.None;

    /// <summary>
    /// Since this is the only instance ever created, any two null values are the same reference.
    /// </summary>
    public static NullValue Instance { get; } =
        new();

    /// <summary>
    /// Checks Tau.Null against the requested type with implicit conversion allowed.
    /// </summary>
    public override async ValueTask<bool> Satisfies(
        Tau type) =>
        (await ToType())
            .Satisfies(
                type,
                allowImplicitConversion: true);
}
