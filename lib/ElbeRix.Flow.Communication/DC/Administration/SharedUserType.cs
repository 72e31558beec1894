namespace ElbeRix.Flow.Communication.DC.Administration
{
    /// <summary>
    /// The kind of account.
    /// </summary>
    public enum SharedUserType
    {
        User,
        Resource,
        STAR_FLOW
    }
}
