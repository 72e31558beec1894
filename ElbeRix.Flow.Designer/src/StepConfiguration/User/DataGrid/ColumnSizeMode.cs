namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    /// <summary>
    /// Whether a column fits its content or clips it.
    /// </summary>
    public enum ColumnSizeMode
    {
        Fit,
        Clip
    }
}
