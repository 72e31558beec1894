namespace Engine.Scripting2.Typing;

/// <summary>
/// Unknown is zero, so a default-initialised value means no constraint.
/// </summary>
public enum Nullness
{
    /// <summary>No constraint implies the nullness is unknown.</summary>
    Unknown = 0,

    /// <summary>A constraint implies the nullness is not null.</summary>
    KnownNotNull,

    /// <summary>A constraint implies the nullness is null.</summary>
    KnownNull
}
