namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    /// <summary>
    /// The row height of a grid.
    /// </summary>
    public enum GridRowHeight
    {
        Small,
        Medium,
        Large
    }
}
