namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{
    /// <summary>
    /// Where a version stands in its life: being edited, committed, published, left behind.
    /// </summary>
    public enum ServerObjectVersionState
    {
        Creating,
        InitialObjectInEditing,
        InEditing,
        CheckedOut,
        Claimed,
        Locked,
        Local,
        Started,
        Committed,
        CommittedAndPublished,
        Published,
        Outdated,
        Abandoned,
        Deleted
    }
}
