using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing;

/// <summary>
/// Immutable snapshot of all consumption-tracking state, used to capture and restore
/// state around branch points in the AST traversal.
/// </summary>
internal sealed record ConsumptionSnapshot(
    HashSet<string> Consumed,
    Dictionary<string, Location> ConsumptionSites,
    Dictionary<string, HashSet<string>> Derivations,
    HashSet<string> KnownLazyNames);
