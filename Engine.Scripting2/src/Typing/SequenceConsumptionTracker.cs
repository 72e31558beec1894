using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

/// <summary>
/// Tracks which lazy-sequence variables have been consumed (enumerated) during
/// expression checking of a compilation, enforcing at-most-once enumeration.
/// </summary>
internal sealed class SequenceConsumptionTracker
{
    private readonly IDiagnostics _diagnostics;
    private HashSet<string>? _consumed;
    private Dictionary<string, Location>? _consumptionSites;
    private Dictionary<string, HashSet<string>>? _derivations;
    /// <summary>
    /// Names of all known lazy-sequence accumulators or sources. Used to detect
    /// derivations whose consumption must also mark the source as consumed.
    /// </summary>
    private HashSet<string>? _knownLazyNames;

    public SequenceConsumptionTracker(IDiagnostics diagnostics)
    {
        _diagnostics = diagnostics;
    }

    /// <summary>
    /// Records a derivation: the derived name was produced from the source name
    /// (a lazy sequence or accumulator). Consuming the derived name also marks
    /// the source as consumed.
    /// </summary>
    public void RecordDerivation(string derivedName, string sourceName)
    {
        // A self-derivation is ignored, which also keeps MarkAncestorConsumed from recursing on a
        // name that lists itself as a source.
        if (derivedName == sourceName)
            return;

        _derivations ??= new Dictionary<string, HashSet<string>>();
        if (!_derivations.TryGetValue(derivedName, out var sources))
            _derivations[derivedName] = sources = new HashSet<string>();
        sources.Add(sourceName);

        // Both ends become known lazy names, so a later compound expression that mentions either
        // one is treated as consuming it.
        _knownLazyNames ??= new HashSet<string>();
        _knownLazyNames.Add(derivedName);
        _knownLazyNames.Add(sourceName);
    }

    /// <summary>
    /// Records consumption of an expression that is being enumerated. A single
    /// identifier is consumed directly; otherwise each known lazy source it
    /// references is consumed.
    /// </summary>
    public void RecordConsumption(Located<ISynExpr> expr, Tau sequenceType)
    {
        if (!sequenceType.IsLazySequence(out _))
            return;

        // A bare identifier is always tracked, even if no derivation introduced it; this is how
        // plain lazy variables first become known.
        if (expr.Item.IsSingleIdentifier(out var name))
        {
            (_knownLazyNames ??= new HashSet<string>()).Add(name);
            MarkConsumed(name, expr);
            return;
        }

        // With no known names, a compound expression cannot consume anything, so the identifier
        // scan is skipped.
        if (_knownLazyNames is null)
            return;

        foreach (var lazySourceName in expr.Item.FindLazySourceIdentifiers())
        {
            if (!_knownLazyNames.Contains(lazySourceName))
                continue;

            MarkConsumed(lazySourceName, expr);
        }
    }

    /// <summary>
    /// The first site wins, so a second consumption does not overwrite where the sequence was
    /// originally enumerated.
    /// </summary>
    private void RecordSite(string name, Location location)
    {
        _consumptionSites ??= new Dictionary<string, Location>();
        if (!_consumptionSites.ContainsKey(name))
            _consumptionSites[name] = location;
    }

    private void MarkConsumed(string name, Located<ISynExpr> site)
    {
        // HashSet.Add returning false is the "already consumed" signal; the error goes to the
        // second site and the first recorded site is kept.
        var alreadyConsumed = !(_consumed ??= new HashSet<string>()).Add(name);
        if (alreadyConsumed)
        {
            _diagnostics.AddError(site.Replace(TypeError.LazySequenceConsumedTwice(name)));
            return;
        }

        RecordSite(name, site.Location);

        // Consuming a derived name walks up its sources, so enumerating a projection of a sequence
        // also consumes the sequence itself.
        if (_derivations is not null && _derivations.TryGetValue(name, out var sources))
        {
            foreach (var sourceName in sources)
                MarkAncestorConsumed(sourceName, site);
        }
    }

    /// <summary>
    /// Marks the source side of a derivation as consumed by whatever consumed
    /// the derived name, reporting an error if it was already consumed.
    /// </summary>
    private void MarkAncestorConsumed(string name, Located<ISynExpr> site)
    {
        // Walks the derivation chain upward. A cycle of two or more names ends because a name
        // already in the set reports and stops instead of recursing.
        var alreadyConsumed = !(_consumed ??= new HashSet<string>()).Add(name);
        if (alreadyConsumed)
        {
            _diagnostics.AddError(site.Replace(TypeError.LazySequenceConsumedTwice(name)));
            return;
        }

        RecordSite(name, site.Location);

        if (_derivations is not null && _derivations.TryGetValue(name, out var sources))
        {
            foreach (var sourceName in sources)
                MarkAncestorConsumed(sourceName, site);
        }
    }

    /// <summary>
    /// Creates a snapshot of the current tracking state, suitable for later
    /// restoration by <c>RestoreSnapshot</c>.
    /// </summary>
    public ConsumptionSnapshot TakeSnapshot()
    {
        // Every collection is deep-copied, so later mutation of the tracker cannot change a
        // snapshot taken earlier.
        return new ConsumptionSnapshot(
            _consumed is null ? new HashSet<string>() : new HashSet<string>(_consumed),
            _consumptionSites is null
                ? new Dictionary<string, Location>()
                : new Dictionary<string, Location>(_consumptionSites),
            _derivations is null
                ? new Dictionary<string, HashSet<string>>()
                : _derivations.ToDictionary(kv => kv.Key, kv => new HashSet<string>(kv.Value)),
            _knownLazyNames is null
                ? new HashSet<string>()
                : new HashSet<string>(_knownLazyNames));
    }

    /// <summary>
    /// Restores tracking state from a snapshot, replacing current state.
    /// </summary>
    public void RestoreSnapshot(ConsumptionSnapshot snapshot)
    {
        // Copies again on restore, so the same snapshot can be restored more than once, once for
        // each branch.
        _consumed = new HashSet<string>(snapshot.Consumed);
        _consumptionSites = new Dictionary<string, Location>(snapshot.ConsumptionSites);
        _derivations = snapshot.Derivations.ToDictionary(kv => kv.Key, kv => new HashSet<string>(kv.Value));
        _knownLazyNames = new HashSet<string>(snapshot.KnownLazyNames);
    }

    /// <summary>
    /// Intersects branch snapshots (taken after conditional body traversals) and merges
    /// the intersection back into current instance-level state.
    /// Only sequences consumed in EVERY branch are unioned into the result.
    /// </summary>
    public void FinalizeBranches(ConsumptionSnapshot preSnapshot, List<ConsumptionSnapshot> branchSnapshots)
    {
        // Derivations and known names come from the pre-branch state only, so anything recorded
        // inside a branch is dropped after the merge.
        _derivations = preSnapshot.Derivations.ToDictionary(kv => kv.Key, kv => new HashSet<string>(kv.Value));
        _knownLazyNames = new HashSet<string>(preSnapshot.KnownLazyNames);

        // Reset current state to the pre-branch base snapshot.
        _consumed = new HashSet<string>(preSnapshot.Consumed);
        _consumptionSites = new Dictionary<string, Location>(preSnapshot.ConsumptionSites);

        // With no branch snapshots the state simply returns to the pre-branch state and nothing is
        // added.
        if (branchSnapshots.Count > 0)
        {
            // Find the intersection of consumed-in-all-branches.
            var firstConsumed = new HashSet<string>(branchSnapshots[0].Consumed);
            // Example: branch A consumes {x, y} and branch B consumes {y}; only y counts as
            // consumed after the branches.
            for (var i = 1; i < branchSnapshots.Count; i++)
                firstConsumed.IntersectWith(branchSnapshots[i].Consumed);

            // Merge the intersection back into current state.
            _consumed.UnionWith(firstConsumed);

            foreach (var name in firstConsumed)
            {
                // Sites from the first branch are used; an existing pre-branch site is never
                // replaced.
                if (!_consumptionSites.ContainsKey(name) &&
                    branchSnapshots[0].ConsumptionSites.TryGetValue(name, out var site))
                {
                    _consumptionSites[name] = site;
                }
            }
        }
    }

    /// <summary>
    /// Clears all tracking state for a given name (if any). Called when a
    /// sequence is (re)defined.
    /// </summary>
    public void ResetConsumption(string name)
    {
        // Removes only this name's own entries. Other names that list it as a derivation source
        // keep that link.
        _consumed?.Remove(name);
        _consumptionSites?.Remove(name);
        _derivations?.Remove(name);
        _knownLazyNames?.Remove(name);
    }

    /// <summary>
    /// Returns the live set, not a copy, when one exists.
    /// </summary>
    public IReadOnlyCollection<string> GetConsumed() => _consumed ?? EmptyNames;
    public IReadOnlyDictionary<string, Location> GetConsumptionSites() => _consumptionSites ?? EmptySites;

    private static readonly IReadOnlyCollection<string> EmptyNames = new HashSet<string>();
    private static readonly IReadOnlyDictionary<string, Location> EmptySites =
        new Dictionary<string, Location>();

    /// <summary>
    /// Merges consumed names and their sites into the current tracking state,
    /// silently marking the sources of their derivations as consumed.
    /// </summary>
    public void MergeConsumed(IReadOnlyDictionary<string, Location> sites)
    {
        // Names that are already consumed are skipped without an error, unlike MarkConsumed.
        foreach (var (name, location) in sites)
        {
            if ((_consumed ??= new HashSet<string>()).Add(name))
            {
                RecordSite(name, location);

                if (_derivations is not null && _derivations.TryGetValue(name, out var sources))
                {
                    foreach (var sourceName in sources)
                        MarkAncestorConsumedSilently(sourceName, location);
                }
            }
        }
    }

    /// <summary>
    /// Merges consumption state from a loop body into the primary tracker,
    /// excluding iteration-scoped names. Consumption of a parent-scope
    /// accumulator across iterations is a cross-iteration hazard.
    /// </summary>
    /// <param name="consumedInBody">
    /// Names consumed in the loop body, with their consumption sites.
    /// </param>
    /// <param name="loopBodyLocals">
    /// Names declared inside the loop body; used to exclude them from the merge.
    /// </param>
    public void PropagateFromLoopBody(
        IReadOnlyDictionary<string, Location> consumedInBody,
        ISet<string> loopBodyLocals)
    {
        // Every outer-scope name consumed in the body is reported, even when it is consumed only
        // once in the body, because the loop runs the body repeatedly.
        foreach (var (name, location) in consumedInBody)
        {
            if (loopBodyLocals.Contains(name))
                continue;

            (_consumed ??= new HashSet<string>()).Add(name);
            // RecordSite keeps any earlier site, so the error location can differ from the stored
            // site.
            RecordSite(name, location);
            _diagnostics.AddError(new Located<TypeError>(location.Start, location.Length, TypeError.LazySequenceConsumedTwice(name)));

            if (_derivations is not null && _derivations.TryGetValue(name, out var sources))
            {
                foreach (var sourceName in sources)
                    MarkAncestorConsumedSilently(sourceName, location);
            }
        }
    }

    /// <summary>
    /// Same upward walk as MarkAncestorConsumed, but no error is reported; the Add check stops
    /// cycles.
    /// </summary>
    private void MarkAncestorConsumedSilently(string name, Location location)
    {
        if ((_consumed ??= new HashSet<string>()).Add(name))
        {
            RecordSite(name, location);

            if (_derivations is not null && _derivations.TryGetValue(name, out var sources))
            {
                foreach (var sourceName in sources)
                    MarkAncestorConsumedSilently(sourceName, location);
            }
        }
    }
}
