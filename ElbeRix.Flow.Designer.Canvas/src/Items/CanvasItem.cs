/*
 * Abstract base for everything drawn on the canvas: subclasses render on screen, into a PDF and
 * into the minimap, and answer hit tests. An item reaches its canvas, the canvas items and the
 * swimlanes only through the provider passed to SetCanvasProvider. Until then those properties are
 * null and SwimlaneMode reports Online. Tag is kept in a monitored property, and each assignment
 * is then reported to subclasses through OnTagChanged.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using PdfSharp.Drawing;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Monitoring;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.Canvas.Items
{
    public abstract class CanvasItem : IMonitoredObject
    {
        public enum RenderState { Disabled, Default, Hover, Selected, Targeted, Editing, Resizing, Error, Hidden, Printing }

        private readonly MonitoredProperty<object> monitoredTag;
        private ICanvasProvider canvasProvider;

        public abstract void Render(Graphics g, RenderState state, bool renderAsImage);
        public abstract void RenderAsPdf(XGraphics g, RenderState state, bool printFriendly);
        public abstract void RenderAsMiniature(Graphics g, float scale);
        public abstract bool HitTest(PointF point);

        /// <summary>
        /// When false, BoundedItem.HitTest fails whatever the point.
        /// </summary>
        public bool Clickable = true;
        public bool Visible = true;

        protected CanvasItem()
        {
            this.monitoredTag = new MonitoredProperty<object>(this);
        }

        public virtual bool AllowLabelEdit => true;

        public ObjectCanvas Canvas => canvasProvider?.Canvas;
        public CanvasItemList CanvasItems => canvasProvider?.CanvasItems;
        public System.Collections.Generic.IEnumerable<Swimlane> CanvasSwimlanes => canvasProvider?.Swimlanes;
        public virtual SwimlaneMode SwimlaneMode => canvasProvider?.GetParentSwimlaneMode(this) ?? SwimlaneMode.Online;

        public bool Disabled { get; set; }
        public string Identity { get; set; }
        public virtual object Tag
        {
            get { return monitoredTag.Value; }
            set
            {
                // The value is stored before the hook runs, so an OnTagChanged override already
                // sees the new Tag.
                monitoredTag.Value = value;
                OnTagChanged();
            }
        }

        protected virtual void OnTagChanged()
        {
        }

        public Monitor PropertyMonitor
        {
            get
            {
                // Null when there is no provider or the provider has no canvas.
                return this.Canvas?.PropertyMonitor;
            }
        }

        public virtual Swimlane ParentSwimlane => null;

        public override string ToString()
        {
            return this.GetType().Name + ", Identity: " + this.Identity;
        }

        public void SetCanvasProvider(ICanvasProvider provider)
        {
            this.canvasProvider = provider;
        }

        /// <summary>
        /// By default nothing matches; matchingText is set to null because an out parameter must be
        /// assigned.
        /// </summary>
        public virtual bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            matchingText = null;
            return false;
        }
    }
}
