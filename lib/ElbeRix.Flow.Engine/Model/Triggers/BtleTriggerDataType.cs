namespace ElbeRix.Flow.Engine.Model.Triggers
{
    /// <summary>
    /// How the value of a BTLE characteristic is read.
    /// </summary>
    public enum BtleTriggerDataType
    {
        Arbitrary,
        Boolean,
        Integer,
        String,
        Refid_100,
        Refid_50,
        Refid_25,
        Refid_2,
        Time
    }
}
