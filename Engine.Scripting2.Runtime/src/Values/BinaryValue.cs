/*
 * Wraps a Binary as a script value of type Binary. It always reports itself as primitive and as
 * binary, and it hands visitors straight to the wrapped Binary.
 */
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Values;

internal sealed class BinaryValue : Value {
    private readonly Binary _binary;

    public BinaryValue(Binary binary) => _binary = binary;
    public Binary Value => _binary;

    /// <summary>
    /// Visiting is delegated, so the wrapped Binary decides which visitor method receives it.
    /// </summary>
    public override T Accept<T>(IValueVisitor<T> visitor) => _binary.Accept(visitor);
    public override T Accept<T>(ITopDownValueVisitor<T> visitor) => _binary.Accept(visitor);

    public override bool IsBinary([NotNullWhen(true)] out Binary? binary) {
        binary = _binary;
        return true;
    }

    public override bool IsPrimitive() => true;

    public override ValueTask<Tau> ToType() => new(Tau.Binary);

    /// <summary>
    /// Implicit conversion is allowed, so this value satisfies any type that Tau.Binary satisfies
    /// under conversion, not only Binary itself.
    /// </summary>
    public override async ValueTask<bool> Satisfies(Tau type) => (await ToType()).Satisfies(type, allowImplicitConversion: true);

    internal override Maybe<Binary> ToBinary() => _binary;
    /// <summary>
    /// Binary is the only kind this value converts to, and every other conversion reports none.
    /// </summary>
    internal override Maybe<bool> ToBoolean() => Maybe.None;
    internal override Maybe<DateTimeOffset> ToDateTime() => Maybe.None;
    internal override Maybe<Queryable> ToQueryable() => Maybe.None;
    internal override Maybe<IFunctionImplementation> ToFunction() => Maybe.None;
    internal override Maybe<decimal> ToNumber() => Maybe.None;
    internal override Maybe<Record> ToRecord() => Maybe.None;
    internal override Maybe<Sequence> ToSequence() => Maybe.None;
    internal override Maybe<string> ToText() => Maybe.None;
}
