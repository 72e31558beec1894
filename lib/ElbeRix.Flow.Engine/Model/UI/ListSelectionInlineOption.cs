namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// How a list selection shows inside the step: opened, closed, or only its header.
    /// </summary>
    public enum ListSelectionInlineOption
    {
        Open,
        Closed,
        HeaderOnly
    }
}
