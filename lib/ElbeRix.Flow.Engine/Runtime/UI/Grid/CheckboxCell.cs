/*
 * A grid cell holding a checked state; editable unless cleared.
 */
namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    public class CheckboxCell : GridCell
    {
        public bool Value { get; set; }
    }
}
