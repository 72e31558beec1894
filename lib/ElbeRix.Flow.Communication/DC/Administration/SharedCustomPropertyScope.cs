namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// Whether a custom property has one value for the whole environment or one value per user.
    /// </summary>
    public enum SharedCustomPropertyScope
    {
        Environment,
        User
    }
}
