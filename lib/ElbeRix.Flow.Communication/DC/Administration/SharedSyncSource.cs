namespace ElbeRix.Flow.Communication.DC.Administration
{
    /// <summary>
    /// Where a user account is synchronised from.
    /// </summary>
    public enum SharedSyncSource
    {
        NONE,
        Ad,
        Azure
    }
}
