namespace ElbeRix.Flow.Communication.DC.Administration
{
    /// <summary>
    /// What a user may do.
    /// </summary>
    public enum SharedAccessLevel
    {
        User,
        READ_WRITE,
        Superuser
    }
}
