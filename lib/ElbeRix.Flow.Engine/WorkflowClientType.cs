namespace ElbeRix.Flow.Engine
{
    /// <summary>
    /// The kind of client a workflow runs in; steps may behave differently per client.
    /// </summary>
    public enum WorkflowClientType
    {
        Unknown,
        Designer,
        Desktop,
        Web,
        Mobile,
        Server
    }
}
