namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// The unit of an offline dataset's expiration interval.
    /// </summary>
    public enum ExpirationRecurrenceInterval
    {
        Hours,
        Days,
        Weeks
    }
}
