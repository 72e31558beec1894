namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Whether offline data (a suitcase's dataset) expires after an interval or never.
    /// </summary>
    public enum ExpirationDateInterval
    {
        Interval,
        no_expiration
    }
}
