namespace ElbeRix.Flow.Communication.DC.Administration
{
    /// <summary>
    /// Whether a device may be used: new devices wait until an administrator approves or blocks them.
    /// </summary>
    public enum SharedDeviceStatus
    {
        Pending,
        Approved,
        Blocked
    }
}
