namespace ElbeRix.Flow.Connector.UI
{
    /// <summary>
    /// What kind of value a task editor's step gives to its target variable.
    /// </summary>
    public enum FlowConnectorOutputType
    {
        None,
        Value,
        Text,
        Record,
        List,
        Table,
        AnyData
    }
}
