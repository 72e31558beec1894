namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// How a list selection is shown inline: open, closed, or as its header only.
    /// </summary>
    public enum ListSelectionInlineOption
    {
        Open,
        Closed,
        HeaderOnly
    }
}
