/*
 * Wraps a function signature as a type, so functions are compared by their return type and by each
 * argument type.
 */
namespace Engine.Scripting2.Typing.Types;

using System.Collections.Immutable;

internal class FunctionType : Tau
{
    public FunctionType(IFunctionSignature signature)
    {
        this.Signature = signature;
    }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitFunction(context, this.Signature);

    internal override bool IsSingleton => false;

    public IFunctionSignature Signature { get; }

    /// <summary>
    /// Return types compare in the same direction as the functions, argument types in reverse: each
    /// of the other signature's argument types must satisfy this one's. Arity must match exactly,
    /// since Zip alone would drop surplus arguments. Unknown is accepted; Any is not in the list.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
    {
        return other.IsUnknown() ||
            (other.IsFunction(out var otherSignature) && this.Signature.ReturnType.Satisfies(otherSignature.ReturnType, compared, allowImplicitConversion) &&
             otherSignature.Args.Count == this.Signature.Args.Count &&
             otherSignature.Arguments().Zip(this.Signature.Arguments(), (theirArg, myArg) => new { TheirType = theirArg.type, MyType = myArg.type }).All(pair => pair.TheirType.Satisfies(pair.MyType, compared, allowImplicitConversion))) ||
            (other.IsUnion(out var otherCases) && otherCases.Any(c => this.Satisfies(c, compared, allowImplicitConversion)));
    }
}
