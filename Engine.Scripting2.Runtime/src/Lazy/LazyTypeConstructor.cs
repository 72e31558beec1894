/*
 * Base for type constructors built on demand. Arity and namespace are answered from stored data,
 * while record-ness, self type and application force Build once and reuse the cached result.
 */
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Runtime.Lazy;

internal abstract class LazyTypeConstructor : TypeConstructor
{
    private readonly int _arity;
    private TypeConstructor? _built;

    protected LazyTypeConstructor(int arity)
    {
        _arity = arity;
    }

    /// <summary>
    /// Build runs on first access; later accesses return the cached constructor.
    /// </summary>
    private TypeConstructor Built => _built ??= Force();

    private TypeConstructor Force() => Build();

    protected abstract TypeConstructor Build();

    public override int Arity => _arity;
    public override Maybe<TypeNamespace> Namespace => Maybe.None;
    public override bool IsRecordType => Built.IsRecordType;
    public override Tau SelfType => Built.SelfType;

    public override Tau Apply(IEnvironment<Typing.TypeConstructor> universe, IReadOnlyList<Tau> typeArguments) =>
        Built.Apply(universe, typeArguments);
}
