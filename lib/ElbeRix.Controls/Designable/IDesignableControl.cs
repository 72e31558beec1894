namespace ElbeRix.Controls.Designable
{
    /// <summary>
    /// A control whose colours and font come from a <see cref="ControlDesign"/>.
    /// </summary>
    public interface IDesignableControl
    {
        ControlDesign Design { get; set; }
    }
}
