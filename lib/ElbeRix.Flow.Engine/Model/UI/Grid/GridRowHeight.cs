namespace ElbeRix.Flow.Engine.Model.UI.Grid
{
    /// <summary>
    /// The height of the rows of a grid.
    /// </summary>
    public enum GridRowHeight
    {
        Small,
        Medium,
        Large
    }
}
