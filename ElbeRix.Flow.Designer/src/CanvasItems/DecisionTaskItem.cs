/*
 * Rhombic 60×60 decision node that shares one static "decision" image across all instances. It
 * refuses outgoing data arrows but allows any number of other outgoing arrows. Its miniature is a
 * filled cyan ellipse.
 */
using System;
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class DecisionTaskItem : RhombicItem
    {
        /// <summary>
        /// One image instance, shared by every decision item.
        /// </summary>
        private static readonly MultiScaleImage image = new MultiScaleImage("decision", 32);

	    public DecisionTaskItem()
            : base()
        {
            Image = image;
            Size = new SizeF(60, 60);
        }

        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return arrowType != typeof (DataArrow);
        }

        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return true;
        }

        public override void RenderAsMiniature(Graphics g, float scale)
        {
            // Position and size are each multiplied by scale to fit the miniature view.
            g.FillEllipse(Brushes.Cyan, X*scale, Y*scale, Width*scale, Height*scale);
        }
    }
}
