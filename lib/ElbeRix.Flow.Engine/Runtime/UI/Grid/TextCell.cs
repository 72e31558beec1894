/*
 * A grid cell holding text, null until set; editable by default.
 */
namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    public class TextCell : GridCell
    {
        public string Value { get; set; }
    }
}
