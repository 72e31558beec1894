/*
 * Dotted, non-removable arrow linking canvas items. It is coloured green in normal, hover,
 * selected and targeted states, grey when disabled and dark red on error. It reports itself as
 * locked, validates both upstream and downstream, refuses connection to any type, and its copies
 * carry only its points.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class AssociationArrow : ArrowItem
    {
        public AssociationArrow()
        {
            RenderStatePenColors = new Dictionary<RenderState, Color>()
            {
				{ RenderState.Default, Color.DarkGreen },
				{ RenderState.Hover, Color.ForestGreen },
				{ RenderState.Selected, Color.ForestGreen },
				{ RenderState.Disabled, Color.Gray },
				{ RenderState.Targeted, Color.MediumSeaGreen },
				{ RenderState.Error, Color.DarkRed }
            };
        }

        public override bool LockedArrow => true;

        public override ValidationDirectionValues ValidationDirections => ValidationDirectionValues.Upstream |
            ValidationDirectionValues.Downstream;

        /// <summary>
        /// Every instance returns the same static 2-pixel dotted black pen with round joins, so
        /// changing that pen would affect all association arrows.
        /// </summary>
        public override Pen Pen => DefaultPen;

        public override ArrowItem Copy() => Copy(false);

        private static readonly Pen DefaultPen = new Pen(Color.Black)
        {
            LineJoin = LineJoin.Round,
            DashStyle = DashStyle.Dot,
            Width = 2f
        };

        public override bool CanBeRemoved => false;

        public override ArrowItem Copy(bool config)
        {
            // The config flag is ignored; the copy gets the same point sequence plus the colour
            // table set up by its own constructor.
            var newArrow = new AssociationArrow();
            foreach (var point in Points)
            {
                newArrow.Points.Add(point);
            }
            return newArrow;
        }

        public override bool CanConnectToType<T>() => false;
    }
}
