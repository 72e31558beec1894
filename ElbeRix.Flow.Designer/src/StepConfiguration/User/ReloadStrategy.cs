namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// What a reloaded step does with the values the user already changed.
    /// </summary>
    public enum ReloadStrategy
    {
        KeepChanges,
        DiscardChanges
    }
}
