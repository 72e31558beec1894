/*
 * Records a text edit in progress: the item being edited, the MeasuringTextBox used as the editor
 * and the item that was under the mouse when the edit began, all fixed at construction.
 */
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateEditText : StateInformation
    {
        public StateEditText(CanvasItem item, MeasuringTextBox editor, CanvasItem mouseDownItem, ObjectCanvas objectCanvas)
            : base(States.EditText, objectCanvas)
        {
            Item = item;
            Editor = editor;
            MouseDownItem = mouseDownItem;
        }

        public CanvasItem Item { get; private set; }
        public MeasuringTextBox Editor { get; private set; }
        public CanvasItem MouseDownItem { get; private set; }
    }
}
