namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// How long a user step waits before it moves on by itself (see AutoForwardDelayExtensions.ToMilliseconds).
    /// </summary>
    public enum AutoForwardDelay
    {
        FiveSeconds
    }
}
