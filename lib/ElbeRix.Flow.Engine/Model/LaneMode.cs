namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Where the steps of a lane run: in the cloud, on the device, on either, or on the device
    /// with the cloud as fallback (hybrid); Main, Queue and Offline are the lane kinds the
    /// designer's analysis checks.
    /// </summary>
    public enum LaneMode
    {
        Any,
        Cloud,
        Device,
        Hybrid,
        Main,
        Queue,
        Offline
    }
}
