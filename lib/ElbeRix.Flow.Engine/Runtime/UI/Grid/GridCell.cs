namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    /// <summary>
    /// A cell of a grid row; editable cells take the user's input.
    /// </summary>
    public abstract class GridCell
    {
        public bool IsEditable { get; set; } = true;
    }
}
