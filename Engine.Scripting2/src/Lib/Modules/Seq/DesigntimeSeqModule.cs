/*
 * Supplies a Tau value for each Seq library function, built only from that function's signature,
 * so the generic Seq module can be instantiated over Tau. Every one of the twenty-four members has
 * the same body: it passes the signature it receives to the statically imported Tau.Function and
 * returns the result. Nothing here inspects or stores the signature, so the class holds no state
 * and its methods may be called in any order.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Typing;
using static Engine.Scripting2.Typing.Tau;

namespace Engine.Scripting2.Lib.Modules.Seq;

/// <summary>
/// Fixes T to Tau, so each operation yields a Tau built from its signature rather than a callable
/// value.
/// </summary>
internal class DesigntimeSeqModule : ISeqModuleImplementation<Tau>
{
    public Tau Append(IFunctionSignature signature)
    {
        // The signature passes through unchanged, so whatever parameters and return type the
        // caller declared become the resulting Tau.
        return Function(signature);
    }

    public Tau Concat(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Contains(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Prepend(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau ToLookup(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Map(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Collect(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Choose(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Filter(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Zip(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Exists(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau ForAll(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau UpdateAt(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Reverse(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Fold(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Scan(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau GroupBy(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Sort(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau SortBy(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau SortByDescending(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau TakeWhile(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau SkipWhile(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Indexed(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau DistinctBy(IFunctionSignature signature)
    {
        // No member checks its input: a mismatched signature simply yields a mismatched Tau.
        return Function(signature);
    }
}
