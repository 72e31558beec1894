/*
 * Type constructor with one type argument, producing records whose every member has that
 * argument's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

internal class FixedRecordTypeConstructor : TypeConstructor
{
    private readonly Lazy<Tau> _selfType;

    public FixedRecordTypeConstructor()
    {
        // SelfType is built lazily by applying the constructor to a type variable T in a new
        // scope.
        _selfType = new Lazy<Tau>(() => Apply(EmptyEnvironment<TypeConstructor>.Instance,
            new[] { Tau.TypeVariable("T", TypeVariableScope.New()) }));
    }

    public override Maybe<TypeNamespace> Namespace => Maybe.None;

    public override int Arity => 1;
    public override bool IsRecordType => true;
    public override Tau SelfType => _selfType.Value;

    public override Tau Apply(
        IEnvironment<TypeConstructor> universe,
        IReadOnlyList<Tau> typeArguments)
    {
        // No arguments gives Unknown, and arguments after the first are ignored.
        if (typeArguments.Count == 0)
        {
            return Tau.Unknown;
        }

        return Tau.Record(new FixedRecordComplexContents(typeArguments.First()));
    }
}
