/*
 * A constructor for one fixed type that takes no type arguments; Apply ignores the universe and
 * any arguments and returns that type.
 */
using System.Collections.Generic;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

internal class NullaryTypeConstructor : TypeConstructor
{
    private readonly Tau _type;

    public NullaryTypeConstructor(
        Tau type,
        Maybe<TypeNamespace> typeNamespace)
    {
        _type = type;
        Namespace = typeNamespace;
    }

    public NullaryTypeConstructor(Tau type) : this(type, Maybe.None)
    {
    }

    public override Maybe<TypeNamespace> Namespace { get; }

    public override int Arity => 0;

    /// <summary>
    /// Any is excluded here even when it reports itself as a record.
    /// </summary>
    public override bool IsRecordType =>
        _type.IsRecord(out _) && !_type.IsAny();

    public override Tau SelfType => _type;

    public override Tau Apply(
        IEnvironment<TypeConstructor> universe, IReadOnlyList<Tau> typeArguments) =>
        _type;
}
