/*
 * Dotted arrow for data flow, set apart from other arrows by a green per-state palette and one
 * shared black dotted pen. It validates in both directions and reports it can connect only to
 * MachineTaskItem. Its copies carry the points alone.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class DataArrow : ArrowItem 
    {
        public DataArrow()
            : base()
        {
            // Each render state maps to a pen colour. Error uses dark red to stand out from
            // the green palette.
            this.RenderStatePenColors = new Dictionary<CanvasItem.RenderState, Color>
			{
                {CanvasItem.RenderState.Default, Color.DarkGreen},				
				{CanvasItem.RenderState.Selected, Color.ForestGreen},				
				{CanvasItem.RenderState.Hover, Color.ForestGreen},				
				{CanvasItem.RenderState.Disabled, Color.Gray},				
				{CanvasItem.RenderState.Targeted, Color.MediumSeaGreen},
                {CanvasItem.RenderState.Error, Color.DarkRed }				
			};
        }

        public override ArrowItem.ValidationDirectionValues ValidationDirections
        {            
            get
            {
                // Both flags are combined, so validation runs upstream and downstream.
                return ValidationDirectionValues.Upstream | ValidationDirectionValues.Downstream;
            }
        }
        public override Pen Pen
        {
            get
            {
                // Every DataArrow returns the same static pen instance.
                return DefaultPen;
            }
        }
        /// <summary>
        /// Shared pen: 2 units wide, dotted, with round joins and a 4 by 6 arrow-head end cap.
        /// </summary>
        static readonly Pen DefaultPen = new Pen(Color.Black)
        {
            CustomEndCap = new AdjustableArrowCap(4, 6),
            LineJoin = LineJoin.Round,
            DashStyle = DashStyle.Dot,
            Width = 2
        };

        public override ArrowItem Copy() => Copy(false);

        /// <summary>
        /// The config flag is ignored; only the points are copied, with no text or Tag.
        /// </summary>
        public override ArrowItem Copy(bool config)
        {
            DataArrow c = new DataArrow();
            foreach (var point in Points)
                c.Points.Add(point);
            return c;
        }
        public override bool CanConnectToType<T>()
        {
            // The generic type must be exactly MachineTaskItem.
            return typeof(T) == typeof(MachineTaskItem);
        }
    }
}
