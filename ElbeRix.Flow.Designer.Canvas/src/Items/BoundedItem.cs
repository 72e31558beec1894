/*
 * Base for canvas items that fill a rectangle, keeping their location and size in two monitored
 * properties and deriving bounds, center, corners and a hit-test outline from them. The setters of
 * Location, Size, X, Y, Width, Height, Center and Bounds all write one of those two properties.
 * Their ValueChanged handlers then rebuild Outline through the overridable CreateOutline. Location
 * changes that alter the value also raise ItemMoved. Tooltip, action menu and workflow hooks are
 * off by default for subclasses to override, and rendering falls back to plain rectangles and
 * ellipses.
 */
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using System;
using ElbeRix.Flow.Designer.Canvas.Monitoring;


namespace ElbeRix.Flow.Designer.Canvas.Items
{
    /*
      A bounded canvas item is basically what you'd see on the canvas - something that isn't a line; it's a rectangle or a circle, or something
      that needs its own shape.
      
      BoundedItems also have an outline - an indication of the bounds of the shape.
     
      */
    public class BoundedItem : CanvasItem
    {
        /// <summary>
        /// Subscribing here ties Outline to the geometry: whenever either monitored value reports a
        /// change, CreateOutline runs again. ParentItems starts as an empty list.
        /// </summary>
        public BoundedItem()
        {
            this.MonitoredLocation = new MonitoredProperty<System.Drawing.PointF>(this);
            this.MonitoredSize = new MonitoredProperty<System.Drawing.SizeF>(this);

            this.MonitoredLocation.ValueChanged += MonitoredLocation_ValueChanged;
            this.MonitoredSize.ValueChanged += MonitoredSize_ValueChanged;

            this.ParentItems = new List<BoundedItem>();
        }

        private void MonitoredSize_ValueChanged(object sender, EventArgs e)
        {
            CreateOutline();
        }

        private void MonitoredLocation_ValueChanged(object sender, EventArgs e)
        {
            CreateOutline();
        }

        public virtual bool CanStartWorkflow { get { return false; } }
        public virtual ICanvasTooltipRenderer CreateTooltipRenderer()
        {
            return null;
        }

        /// <summary>
        /// The first of the canvas's swimlanes whose Contains accepts this item, or null when none
        /// does.
        /// </summary>
        public override Swimlane ParentSwimlane =>
            CanvasSwimlanes.FirstOrDefault(s => s.Contains(this));

        public virtual bool WantsToShowTooltip { get { return false; } }
        public virtual bool HasActionMenu { get { return false; } }

        /// <summary>
        /// The menu shown under an item whose HasActionMenu is true; items with a menu override it.
        /// </summary>
        public virtual ActionMenuConfiguration CreateActionMenuConfiguration(ObjectCanvas canvas)
        {
            return null;
        }
        public IEnumerable<BoundedItemAdornment> Adornments { get; set; }

        public virtual GraphicsPath Outline { get; set; }
        public virtual bool IsRectangular { get { return true; } }
        
        /// <summary>
        /// Fallback look: white fill, light gray on hover, light blue when selected, and a red
        /// rather than black 2-pixel border when targeted; every other state gets white with a
        /// black border.
        /// </summary>
        public override void Render(Graphics g, RenderState state, bool renderAsImage)
        {
            // fallback render code
            Color brushColor = Color.White;
            Color penColor = Color.Black;
            if (state == RenderState.Hover)
                brushColor = Color.LightGray;
            else if (state == RenderState.Selected)
                brushColor = Color.LightBlue;
            else if (state == RenderState.Targeted)
                penColor = Color.Red;

            using (var brush = new System.Drawing.SolidBrush(brushColor))
            {
                g.FillRectangle(brush, Location.X, Location.Y, Size.Width, Size.Height);
            }

            using (var brush = new System.Drawing.SolidBrush(penColor))
            using (var p = new Pen(brush, 2.0f))
                g.DrawRectangle(p, Location.X, Location.Y, Size.Width, Size.Height);
        }

        /// <summary>
        /// Disabled items are left out of the PDF; every other state gets a gray rectangle over the
        /// bounds.
        /// </summary>
        public override void RenderAsPdf(XGraphics g, RenderState state, bool printFriendly)
        {
            if (state != RenderState.Disabled)
            {
                g.DrawRectangle(Brushes.Gray, Location.X, Location.Y, Size.Width, Size.Height);
            }
        }

        public override void RenderAsMiniature(System.Drawing.Graphics g, float scale)
        {
            // The minimap draws a green ellipse over the scaled bounds: an item at (10, 20) sized
            // 40×30 at scale 0.5 becomes an ellipse at (5, 10) sized 20×15.
            g.FillEllipse(Brushes.Green, X * scale, Y * scale, Width * scale, Height * scale);
        }

        public override bool HitTest(PointF point)
        {
            // clickable flag trumps everything
            if (!Clickable) { return false; }
            // Rectangular items test against Bounds; others test against Outline, which
            // CreateOutline keeps in step with the geometry.
            if (this.IsRectangular)
            {
                return this.Bounds.Contains(point);
            }
            else
            {
                return this.Outline.IsVisible(point);
            }
        }

        /// <summary>
        /// These two monitored properties hold the real geometry; every public geometry property
        /// below reads and writes through them.
        /// </summary>
        MonitoredProperty<SizeF> MonitoredSize { get; set; }
        MonitoredProperty<PointF> MonitoredLocation { get; set; }

        public SizeF Size
        {
            get { return MonitoredSize.Value; }
            // This setter raises no ItemResized; the outline rebuild comes from the monitored
            // property's ValueChanged handler.
            set { MonitoredSize.Value = value; }
        }

        public PointF Location
        {
            get { return MonitoredLocation.Value; }
            set
            {
                // The comparison has to happen before the assignment, which overwrites the old
                // value; assigning an equal point still reaches the monitored property but raises
                // no ItemMoved.
                var hasChanged = !MonitoredLocation.Value.Equals(value);
                MonitoredLocation.Value = value;
                if (hasChanged)
                {
                    OnItemMoved(this, null);
                }
            }
        }
        /// <summary>
        /// Each setter builds a new point or size from the one changed part and the current other
        /// part, so it passes through Location or Size and gets the same outline rebuild and
        /// ItemMoved handling.
        /// </summary>
        public float X { get { return this.Location.X; } set { Location = new PointF(value, Location.Y); } }
        public float Y { get { return this.Location.Y; } set { Location = new PointF(Location.X, value); } }
        public float Width { get { return this.Size.Width; } set { Size = new SizeF(value, Height); } }
        public float Height { get { return this.Size.Height; } set { Size = new SizeF(Width, value); } }

        public PointF Center
        {
            get { return new PointF(Location.X + Width / 2, Location.Y + Height / 2); }
            // Keeps the size and moves the top-left corner: a 100×40 item centered on (200, 100)
            // gets Location (150, 80).
            set { Location = new PointF(value.X - Width / 2, value.Y - Height / 2); }
        }

        public RectangleF Bounds
        {
            get
            {
                return new RectangleF(this.Location, this.Size);
            }
            // Location is set before Size, so one bounds change can rebuild the outline twice and
            // raise ItemMoved while the old size is still in place.
            set
            {
                Location = value.Location;
                Size = value.Size;
            }
        }

        public IEnumerable<PointF> CornerPoints
        {
            get
            {
                // Order is top-left, bottom-left, top-right, bottom-right, not a walk around the
                // rectangle.
                yield return Location;
                yield return new PointF(Location.X, Location.Y + Size.Height);
                yield return new PointF(Location.X + Size.Width, Location.Y);
                yield return new PointF(Location.X + Size.Width, Location.Y + Size.Height);

            }
        }
        public event EventHandler ItemMoved;
        protected virtual void OnItemMoved(object sender, EventArgs args)
        {
            ItemMoved?.Invoke(sender, args);
        }

        public event EventHandler ItemResized;
        protected virtual void OnItemResized(object sender, EventArgs args)
        {
            ItemResized?.Invoke(sender, null);
        }

        public virtual bool AutoAlign
        {
            get { return true; }
        }

        /// <summary>
        /// The default outline is the bounds rectangle; an override can supply another shape, which
        /// HitTest uses when IsRectangular is false.
        /// </summary>
        public virtual void CreateOutline()
        {
            var location = this.Location;
            var size = this.Size;

            var result = new GraphicsPath();
            result.AddRectangle(new RectangleF(location, size));

            this.Outline = result;
        }

        public List<BoundedItem> ParentItems { get; internal set; }
    }
}
