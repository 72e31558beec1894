/*
 * A one-argument constructor that sets a record's member optionality to the Optional flag by
 * wrapping its contents in ChangeOptionalityComplexContents; a non-record argument comes back
 * unchanged, extra arguments are ignored, and an empty list gives Unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Scripting2.Typing;

internal class OptionalityTypeConstructor : TypeConstructor
{
    public OptionalityTypeConstructor(bool optional)
    {
        Optional = optional;
        // SelfType is computed on first use by applying the constructor to a fresh type variable
        // T.
        _selfType = new(() => Apply(EmptyEnvironment<TypeConstructor>.Instance, new[] { Tau.TypeVariable("T", TypeVariableScope.New()) }));
    }

    public override Maybe<Types.TypeNamespace> Namespace => Maybe.None;
    public override int Arity => 1;
    public override bool IsRecordType => true;
    public override Tau SelfType => _selfType.Value;
    public bool Optional { get; }

    public override Tau Apply(
        IEnvironment<TypeConstructor> universe, IReadOnlyList<Tau> typeArguments)
    {
        if (typeArguments.Count == 0)
            return Tau.Unknown;

        var first = typeArguments.First();
        return first.IsRecord(out var contents)
            ? Tau.Record(new ChangeOptionalityComplexContents(contents, Optional))
            : first;
    }
    
    private readonly Lazy<Tau> _selfType;
}
