/*
 * Base for a horizontal stage across a canvas. Subclasses decide the X span, how it is drawn and
 * how it moves. This class keeps StartX, EndX and Name in monitored properties reported through
 * the canvas monitor, and it owns a splitter and a name button. RenderBackground must run before
 * PointWithinSwimLanePhaseArea or the button's Render, because it stores the rectangle those read.
 * An item is bounded when its center X falls in the half-open range from StartX to EndX.
 */
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Monitoring;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{
    public abstract class SwimlanePhase : IMonitoredObject
    {
        private MonitoredProperty<float> monitoredStartX { get; }
        private MonitoredProperty<float> monitoredEndX { get; }
        private MonitoredProperty<string> monitoredName { get; }

        public float StartX
        {
            get => monitoredStartX.Value;
            set => monitoredStartX.Value = value;
        }

        public float EndX
        {
            get => monitoredEndX.Value;
            set => monitoredEndX.Value = value;
        }

        public string Name
        {
            get => monitoredName.Value;
            set => monitoredName.Value = value;
        }

        public Monitor PropertyMonitor => Canvas?.PropertyMonitor;

        public ObjectCanvas Canvas { get; set; }

        public SwimlanePhaseSplitter Splitter { get; }

        public SwimlanePhaseConfigurationButton ConfigurationButton { get; }

        public RectangleF SwimLanePhaseRectangle { get; private set; }

        /// <summary>
        /// Recomputed from the canvas items on every read; an item centered exactly on EndX is not
        /// counted here.
        /// </summary>
        public System.Collections.Generic.List<BoundedItem> BoundedItems => Canvas.Items.OfType<BoundedItem>().Where(i => i.Center.X >= StartX && i.Center.X < EndX).ToList();

        protected SwimlanePhase()
        {
            monitoredStartX = new MonitoredProperty<float>(this);
            monitoredEndX = new MonitoredProperty<float>(this);
            monitoredName = new MonitoredProperty<string>(this);
            Splitter = new SwimlanePhaseSplitter(this);
            ConfigurationButton = new SwimlanePhaseConfigurationButton(this);
        }
        
        public void RenderBackground(Graphics graphics)
        {
            // Stored for hit tests and for the configuration button, which positions itself from
            // it.
            SwimLanePhaseRectangle = RectangleForRender(graphics);
            Splitter.Render(graphics, SwimLanePhaseRectangle);
        }

        public void RenderAsPdf(XGraphics g)
        {
            var aRect = RectangleForRender(g.Graphics);
            // PDF output draws only a 20-high header strip with the phase name, not the
            // full-height background.
            aRect.Height = 20;

            if (this is LeftSwimlanePhase)
            {
                // Shifted right by 20, the same width as the name column that
                // SwimlaneNameContainer.DrawAsPdf draws at the left clip edge.
                aRect.X += 20;
                aRect.Width -= 20;
            }

            using (var brush = new SolidBrush(Color.FromArgb(20, Color.Black)))
            {
                g.DrawRectangle(brush, aRect);
            }

            using (var font = new Font("Segoe UI", 9, FontStyle.Regular, GraphicsUnit.World))
            {
                // Centers one line vertically in the strip; e.g. a font height of 12 moves Y down
                // by 10 - 6 = 4.
                aRect.Y += aRect.Height / 2f - font.Height / 2;
                var formatter = new XTextFormatter(g) { Font = font.ToXFont(), Alignment = XParagraphAlignment.Center, LayoutRectangle = aRect.ToXRect() };
                formatter.DrawString(Name ?? "New phase name", font, Brushes.Black, aRect);
            }
        }

        public void RenderItems(Graphics graphics)
        {
            ConfigurationButton.Render(graphics);
        }

        protected abstract RectangleF RectangleForRender(Graphics g);

        public bool PointWithinSwimLanePhaseArea(PointF point)
        {
            return SwimLanePhaseRectangle.Contains(point);
        }

        public abstract void Move(float delta);

        public abstract bool Expand(float deltaY);
    }
}
