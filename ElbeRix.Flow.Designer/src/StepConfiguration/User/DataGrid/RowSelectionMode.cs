namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    /// <summary>
    /// Whether and how rows of a grid can be selected; SingleSelectionComplete completes the step on selection.
    /// </summary>
    public enum RowSelectionMode
    {
        None,
        SingleSelection,
        MultiSelection,
        SingleSelectionComplete
    }
}
