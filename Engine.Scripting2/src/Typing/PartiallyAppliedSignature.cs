/*
 * A view of a signature with its first argument removed, as produced by ApplyFirst; everything
 * except IsSelfFunction is read from the original, and the remaining arguments are copied once at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

internal class PartiallyAppliedSignature : IFunctionSignature
{
    private readonly IFunctionSignature _original;
    private readonly IReadOnlyList<FunctionArgument> _args;

    public PartiallyAppliedSignature(IFunctionSignature original, Tau arg)
    {
        _original = original;
        _args = original.Args.Skip(1).ToArray();
    }
    
    public IReadOnlyList<FunctionArgument> Args => _args;
    public TypeVariableScope Scope => _original.Scope;
    public Tau ReturnType => _original.ReturnType;
    public bool IsVariadic => _original.IsVariadic;
    /// <summary>
    /// With the first argument gone, this view never reports itself as a self function.
    /// </summary>
    public bool IsSelfFunction => false;
    public IReadOnlyCollection<string> GenericArgumentNames => _original.GenericArgumentNames;
    public IEnvironment<TypeConstructor> SubstitutionUniverse => _original.SubstitutionUniverse;
}
