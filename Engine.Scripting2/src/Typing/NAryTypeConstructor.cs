/*
 * A generic type constructor made of a body type and named type arguments; Apply turns it into a
 * concrete type by running a SpecializationVisitor with a name-to-type substitution in the
 * constructor's variable scope.
 */
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

public class NAryTypeConstructor(
    Tau type,
    TypeVariableScope scope,
    IReadOnlyCollection<string> typeArgumentNames,
    Maybe<TypeNamespace> typeNamespace) : TypeConstructor
{
    private readonly TypeVariableScope _scope = scope;
    /// <summary>
    /// Maps each distinct argument name to its position, for example [T, U] gives T to 0 and U to
    /// 1, so a full argument list can be looked up by name through PositionalDictionary.
    /// </summary>
    private readonly IReadOnlyDictionary<string, int> _positions
        = typeArgumentNames.Count == 0
            ? FrozenDictionary<string, int>.Empty
            : typeArgumentNames.Distinct().Select((name, i) => (name, i)).ToDictionary(a => a.name, a => a.i).ToFrozenDictionary();

    public NAryTypeConstructor(Tau type, TypeVariableScope scope, IReadOnlyCollection<string> typeArgumentNames)
        : this(type, scope, typeArgumentNames, Maybe.None) { }

    public override Maybe<TypeNamespace> Namespace { get; } = typeNamespace;

    /// <summary>
    /// Arity counts names as given, duplicates included, whereas the substitutions are keyed by
    /// distinct names.
    /// </summary>
    public override int Arity => TypeArgumentNames.Count;

    public Tau Type { get; } = type;

    public IReadOnlyCollection<string> TypeArgumentNames { get; } = typeArgumentNames;

    public override bool IsRecordType => Type.IsRecord(out _);

    public override Tau SelfType => Type;

    public override Tau Apply(
        IEnvironment<TypeConstructor> universe,
        IReadOnlyList<Tau> typeArguments)
    {
        if (Arity == 0)
            return Type;
        
        if (typeArguments.Count == Arity)
            return Type.Accept(new SpecializationVisitor(
                    new PositionalDictionary<string, Tau>(typeArguments, _positions),
                    _scope
                   ),
                   Unit.Instance);
        
        // With a count other than Arity, names are paired with arguments in order and anything
        // left over on either side is dropped: names [T, U] with [Number] substitute only T.
        var substitution = TypeArgumentNames
            .Distinct()
            .Zip(typeArguments, (name, type) => (name, type))
            .ToDictionary(a => a.name, a => a.type);
        
        return Type.Accept(
            new SpecializationVisitor(substitution, _scope),
            Unit.Instance);
    }
}
