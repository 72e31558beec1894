namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// How the client merges reloaded values of a step with the user's changes.
    /// </summary>
    public enum ReloadMergeStrategy
    {
        DiscardChanges,
        KeepMyChanges,
        KeepTheirChanges
    }
}
