/*
 * Rubber-band selection state that holds the selected items and the selection rectangle.
 */
using System.Collections.Generic;
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.States
{
    internal class StateRubberband : StateInformation
    {
        public StateRubberband(List<BoundedItem> selection, RectangleF rectangle, ObjectCanvas objectCanvas)
            : base(States.Rubberband, objectCanvas)
        {
            Selection = selection;
            Rectangle = rectangle;
        }

        public List<BoundedItem> Selection { get; private set; }
        public RectangleF Rectangle { get; private set; }

        /// <summary>
        /// RectangleF is a struct, so the property is copied, changed and assigned back. Setting
        /// Height on the property directly would not compile.
        /// </summary>
        internal void SetHeight(float height)
        {
            var rectangle = Rectangle;
            rectangle.Height = height;
            Rectangle = rectangle;
        }
        internal void SetWidth(float width)
        {
            var rectangle = Rectangle;
            rectangle.Width = width;
            Rectangle = rectangle;
        }
    }
}
