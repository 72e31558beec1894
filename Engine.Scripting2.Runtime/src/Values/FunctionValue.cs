/*
 * Wraps a function implementation as a non-primitive Value whose only conversion is to that
 * function and whose type is a function type built from its signature. A variadic implementation
 * is swapped for its variadic-semantics form at construction. Every later path, meaning the
 * visitors, IsFunction, ToFunction and ToType, sees that stored form rather than the one passed
 * in.
 */
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime.Values;

internal sealed class FunctionValue(
    IFunctionImplementation impl) : 
    Value
{
    /// <summary>
    /// The form is chosen once here, so callers need no variadic check of their own; a non-variadic
    /// implementation is kept as passed.
    /// </summary>
    private readonly IFunctionImplementation _impl =
        impl.Signature.IsVariadic
            ? impl.WithVariadicSemantics()
            : impl;

    public override T Accept<T>(
        IValueVisitor<T> visitor) => 
        visitor.Visit(
            _impl);

    public override T Accept<T>(
        ITopDownValueVisitor<T> visitor) => 
        visitor.Visit(
            _impl);

    public override bool IsFunction(
        [NotNullWhen(true)] out IFunctionImplementation? function)
    {
        function = 
            _impl;
        
        return
            true;
    }

    public override bool IsPrimitive() =>
        false;

    internal override Maybe<IFunctionImplementation> ToFunction() =>
        Maybe.Some(
            _impl);

    internal override Maybe<bool> ToBoolean() =>
        Maybe.None;

    internal override Maybe<decimal> ToNumber() =>
        Maybe.None;

    internal override Maybe<Record> ToRecord() =>
        Maybe.None;

    internal override Maybe<Sequence> ToSequence() =>
        Maybe.None;

    internal override Maybe<string> ToText() =>
        Maybe.None;

    internal override Maybe<Binary> ToBinary() =>
        Maybe.None;

    internal override Maybe<Queryable> ToQueryable() =>
        Maybe.None;

    internal override Maybe<DateTimeOffset> ToDateTime() =>
        Maybe.None;

    /// <summary>
    /// The signature is read from the stored implementation, so a variadic function is typed by its
    /// variadic-semantics form.
    /// </summary>
    public override ValueTask<Tau> ToType() =>
        new(
            Tau.Function(
                _impl.Signature));

    public override async ValueTask<bool> Satisfies(
        Tau type) =>
        (await ToType())
            .Satisfies(
                type,
                allowImplicitConversion: true);
}
