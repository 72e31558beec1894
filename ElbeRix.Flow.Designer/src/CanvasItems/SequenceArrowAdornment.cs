/*
 * Decorations for sequence arrows that mark transaction boundaries. Factory methods set the
 * outline path, anchor location and Type for each kind: a short bar, an opening bracket near the
 * target, a closing bracket near the sink, or an outline-less highlight along the whole arrow.
 * Render first calls any supplied extra drawing callbacks. It then lets the base class draw the
 * outline unless the adornment spans the entire arrow.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class SequenceArrowAdornment : ArrowItemAdornment
    {
        /// <summary>
        /// The kind is set only through the factories; an adornment built with the public
        /// constructor keeps the default, NoBacking, because that is the first member.
        /// </summary>
        public enum AdornmentType
        {
            NoBacking,
            StartTransaction,
            EndTransaction,
            InTransaction
        }

        public SequenceArrowAdornment(AdornmentLocation location) : base(location)
        {
        }

        public override void Render(ArrowItem arrow, Graphics g, CanvasItem.RenderState state)
        {
            if (ExtendedRenderers != null)
            {
                // Null callbacks in the collection are skipped. The callbacks run before the base
                // outline, so the outline is painted over whatever they draw.
                foreach (var renderFunc in ExtendedRenderers.Where(r => r != null))
                {
                    renderFunc(g, arrow, Location, state);
                }
            }
            // EntireArrow adornments have no outline, so only the callbacks draw them.
            if (Location != AdornmentLocation.EntireArrow)
            {
                base.Render(arrow, g, state);
            }
        }

        /// <summary>
        /// The three transaction factories set this to 30, the same as the 30-unit height of the
        /// bracket outlines (y from -15 to 15).
        /// </summary>
        public float HighlightPenWidth;
        public IEnumerable<Action<System.Drawing.Graphics, ArrowItem, ArrowItemAdornment.AdornmentLocation, CanvasItem.RenderState>> ExtendedRenderers { get; set; }

        public AdornmentType Type { get; private set; }

        public static ArrowItemAdornment CreateNoBackingAdornment()
        {
            var backingPath = new GraphicsPath();

            // A single 14-unit bar across the line at x 0, from y 7 to y -7, rotated with the
            // arrow and left unfilled.
            backingPath.AddLine(new Point(0, 7), new Point(0, -7));
            return new SequenceArrowAdornment(AdornmentLocation.NearTarget)
            {
                Outline = backingPath,
                RotateWithLine = true,
                FillOutline = false,
                Type = AdornmentType.NoBacking
            };
        }

        public static SequenceArrowAdornment CreateStartTransactionAdornment(
                              IEnumerable<Action<System.Drawing.Graphics, ArrowItem, ArrowItemAdornment.AdornmentLocation, CanvasItem.RenderState>> extendedRenderers = null)
        {
            var backingPath = new GraphicsPath();

            // Three segments draw a bracket that is open towards positive x. The path goes from
            // (0,15) back to x -10, down to y -15, and forward to (0,-15), giving a 10 by 30 shape
            // placed near the target.
            backingPath.AddLine(new Point(0, 15), new Point(-10, 15));
            backingPath.AddLine(new Point(-10, 15), new Point(-10, -15));
            backingPath.AddLine(new Point(-10, -15), new Point(0, -15));

            // A null callback list is replaced by an empty list, so adornments from this factory
            // never hand Render a null collection.
            return new SequenceArrowAdornment(AdornmentLocation.NearTarget)
            {
                Outline = backingPath,
                RotateWithLine = true,
                FillOutline = false,
                HighlightPenWidth = 30,
                Highlight = true,
                Type = AdornmentType.StartTransaction,
                ExtendedRenderers = extendedRenderers ?? new List<Action<System.Drawing.Graphics, ArrowItem, ArrowItemAdornment.AdornmentLocation, CanvasItem.RenderState>>()
            };
        }

        public static SequenceArrowAdornment CreateEndTransactionAdornment(
                              IEnumerable<Action<System.Drawing.Graphics, ArrowItem, ArrowItemAdornment.AdornmentLocation, CanvasItem.RenderState>> extendedRenderers = null)
        {
            var backingPath = new GraphicsPath();

            // Mirror image of the start bracket: the open side faces negative x and the closed
            // side sits at x 0, and the shape is placed near the sink.
            backingPath.AddLine(new Point(-10, 15), new Point(0, 15));
            backingPath.AddLine(new Point(0, 15), new Point(0, -15));
            backingPath.AddLine(new Point(0, -15), new Point(-10, -15));

            return new SequenceArrowAdornment(AdornmentLocation.NearSink)
            {
                Outline = backingPath,
                RotateWithLine = true,
                FillOutline = false,
                HighlightPenWidth = 30,
                Highlight = true,
                Type = AdornmentType.EndTransaction,
                ExtendedRenderers = extendedRenderers ?? new List<Action<System.Drawing.Graphics, ArrowItem, ArrowItemAdornment.AdornmentLocation, CanvasItem.RenderState>>()
            };
        }

        public static SequenceArrowAdornment CreateInTransactionAdornment(
                              IEnumerable<Action<System.Drawing.Graphics, ArrowItem, ArrowItemAdornment.AdornmentLocation, CanvasItem.RenderState>> extendedRenderers = null)
        {
            // No outline is built because Render never passes EntireArrow adornments to the base
            // drawing; only the callbacks draw this one.
            return new SequenceArrowAdornment(AdornmentLocation.EntireArrow)
            {
                HighlightPenWidth = 30,
                Highlight = true,
                Type = AdornmentType.InTransaction,
                ExtendedRenderers = extendedRenderers ?? new List<Action<System.Drawing.Graphics, ArrowItem, ArrowItemAdornment.AdornmentLocation, CanvasItem.RenderState>>()
            };
        }
    }
}
