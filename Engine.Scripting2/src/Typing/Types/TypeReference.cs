/*
 * Refers to a named type, optionally in a module, with type arguments, and resolves it on demand
 * through Tau.TraverseReference using the stored universe and module environments. Enumeration,
 * singleton checks and comparison forward to the resolved type; comparison first tries a cheaper
 * match by name.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Typing.Types;

internal class TypeReference : Tau
{
    public TypeReference(string name, Maybe<TypeNamespace> module, IReadOnlyList<Tau> arguments, IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules)
    {
        this.TypeName = name;
        this.Module = module;
        this.TypeArguments = arguments;
        this.Universe = universe;
        this.Modules = modules;
    }

    public string TypeName { get; }
    public Maybe<TypeNamespace> Module { get; }
    public IReadOnlyList<Tau> TypeArguments { get; }
    public IEnvironment<TypeConstructor> Universe { get; }
    public IEnvironment<ITypeContainer> Modules { get; }

    /// <summary>
    /// An unresolved reference falls back to whatever SelectOrEmpty gives.
    /// </summary>
    public override IEnumerable<string> EnumerateValues() =>
        this.Traverse().SelectOrEmpty(t => t.EnumerateValues());

    internal override bool CanBeEnumerated() =>
        this.Traverse().SelectOrFalse(t => t.CanBeEnumerated());

    public override Maybe<Tau> Traverse()
    {
        return Tau.TraverseReference(this.TypeName, this.Module, this.TypeArguments, this.Universe, this.Modules);
    }

    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
    {
        if (other.IsUnknown()) return true;
        // The pair of names being compared is recorded before recursing, and meeting the same pair
        // again returns true, which stops endless recursion between self-referring types. Add
        // returns a new immutable set, so the record reaches only the comparisons nested inside
        // this one.
        if (other is TypeReference) {
            if (compared.Contains((this.Name, other.Name))) return true;
            compared = compared.Add((this.Name, other.Name));
        }

        // Same name, module and argument count: each of this reference's arguments must satisfy
        // the matching one; arguments (Number) against (Text) hold, since Number satisfies Text.
        if (other.IsReference(out var theirName, out var theirModule, out var theirArgs, out var _, out var _) && 
            theirName == this.TypeName && theirModule.Equals(this.Module) && theirArgs.Count == this.TypeArguments.Count)
        {
            if (theirArgs.Zip(this.TypeArguments, (their, mine) => mine.Satisfies(their, compared, allowImplicitConversion)).All(sat => sat))
                return true;
        }

        // Otherwise compares the resolved definition with other's resolution, or with other itself
        // when other does not resolve.
        if (this.Traverse().TryGetValue(out var traversedType))
        {
            if (traversedType.Satisfies(other.Traverse().Otherwise(other), compared, allowImplicitConversion))
                return true;
        }

        return false;
    }

    /// <summary>
    /// An unresolved reference is not a singleton.
    /// </summary>
    internal override bool IsSingleton =>
        this.Traverse().SelectOrFalse(t => t.IsSingleton);

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitReference(context, this.TypeName, this.Module, this.TypeArguments, this.Universe, this.Modules);
}
