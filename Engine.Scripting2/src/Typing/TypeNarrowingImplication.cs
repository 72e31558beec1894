using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

/// <summary>
/// Narrows the type at a member path to a given type on one branch of a condition
/// and excludes that type from a union on the other branch.
/// </summary>
internal class TypeNarrowingImplication : ITypingImplication
{
    private readonly Tau _type;
    private readonly MemberPath _path;
    private readonly bool _isNegated;

    public TypeNarrowingImplication(Tau original, Tau type, MemberPath path, bool isNegated = false)
    {
        // The original type is not stored; the branches work from whatever the environment
        // currently holds at the path.
        _type = type;
        _path = path;
        _isNegated = isNegated;
    }

    private Tau Exclude(Tau type)
    {
        // Only unions can be narrowed by exclusion; any other type passes through unchanged.
        if (type.IsUnion(out var union))
        {
            // Drops each union member that the tested type satisfies; a single survivor is
            // unwrapped, and if nothing was removed the original union is kept as is.
            var remaining = union.Where(c => !_type.Satisfies(c, true)).ToList();
            if (remaining.Count < union.Count)
                return remaining.Count == 1
                    ? remaining[0]
                    : Tau.Union(remaining);
        }

        return type;
    }

    public IEnumerable<MemberPath> AffectedPaths => new[] { _path };

    public IEnvironment<T> ConsequentWhenFalse<T>(
        IEnvironment<T> env,
        Func<T, Tau> unwrap,
        Func<Tau, T, T> wrap
    )
    {
        // A negated test swaps the branches, so the false branch gets the tested type and the true
        // branch gets the exclusion.
        return !_isNegated
            ? env.MapLeaf(_path, Exclude, unwrap, wrap)
            : env.MapLeaf(_path, _ => _type, unwrap, wrap);
    }

    public IEnvironment<T> ConsequentWhenTrue<T>(
        IEnvironment<T> env,
        Func<T, Tau> unwrap,
        Func<Tau, T, T> wrap
    )
    {
        return !_isNegated
            ? env.MapLeaf(_path, _ => _type, unwrap, wrap)
            : env.MapLeaf(_path, Exclude, unwrap, wrap);
    }
}
