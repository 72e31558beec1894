namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// How values reloaded into a step are merged with the user's changes.
    /// </summary>
    public enum ReloadMergeStrategy
    {
        DiscardChanges,
        KeepMyChanges,
        KeepTheirChanges
    }
}
