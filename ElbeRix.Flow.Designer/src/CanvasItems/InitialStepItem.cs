/*
 * Start node of a workflow: a round 42×42 item with the "start" image that reports it can start
 * the workflow. It accepts only incoming data arrows and sends a single non-data arrow out. Its
 * outline and miniature are ellipses. Text search uses the InitialStepConfiguration in Tag when
 * one is present.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    using System;

    public class InitialStepItem : ImageItem
    {
        public InitialStepItem()
            : base()
        {
            Image = new MultiScaleImage("start", 32);
            Size = new SizeF(42, 42);
		}

        public InitialStepConfiguration Configuration
        {
            // Null when Tag is not an InitialStepConfiguration.
            get { return Tag as InitialStepConfiguration; }
        }

        /// <summary>
        /// List of complex variables assigned from outside this class; nothing here fills it.
        /// </summary>
        public List<ComplexVariable> CachedGlobalTypeSpace { get; set; }

        public override bool CanStartWorkflow => true;

        public override bool AcceptsIncomingConnections(Type arrowType)
        {
            // Only data arrows may point at the start item.
            return arrowType == typeof(DataArrow);
        }
        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return arrowType != typeof (DataArrow);
        }

        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return false;
        }

	    /// <summary>
	    /// Reports a non-rectangular shape, matching the elliptical outline below.
	    /// </summary>
	    public override bool IsRectangular
	    {
		    get { return false; }	    
	    }
        public override void CreateOutline()
        {
            var path = new GraphicsPath();
            // Ellipse inscribed in the item's location and size.
            path.AddEllipse(new RectangleF(this.Location, this.Size));
            Outline = path;
        }

        public override void RenderAsMiniature(Graphics g, float scale)
        {
            // Outlined green ellipse, scaled the same way as the item's position and size.
            g.DrawEllipse(Pens.Green, X*scale, Y*scale, Width*scale, Height*scale);
        }

        public override bool SearchForText(Framework.Search.SearchCondition searchTerm, out Framework.Search.SearchMatch matchingText)
        {
            if(Configuration != null)
            {
                return Configuration.SearchForText(searchTerm, out matchingText);
            }
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
