namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    /// <summary>
    /// The width of a grid column (same names as TablePresentation's column sizes).
    /// </summary>
    public enum ColumnSize
    {
        Small,
        Medium,
        Large
    }
}
