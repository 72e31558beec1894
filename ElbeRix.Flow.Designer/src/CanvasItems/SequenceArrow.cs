/*
 * Control-flow arrow between steps, drawn with a shared 2-pixel black pen with an arrowhead, plus
 * a color map per render state. It keeps two kinds of attachment in step with the diagram. A
 * swimlane switch marker sits at the last swimlane splitter crossing and is rebuilt whenever the
 * path changes. A route label is added or removed each time Attachments is read, depending on
 * whether SinkItem is a decision task or an unpinned user task. Copy duplicates the points and
 * deep-clones Tag, and carries the swimlane switch configuration and text only on request.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Monitoring;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Util;
using System.Drawing.Drawing2D;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class SequenceArrow : ArrowItem
    {
        private readonly MonitoredProperty<SwimlaneSwitchConfiguration> _monitoredSwimlaneSwitchConfig;
        private static readonly Pen DefaultPen = new System.Drawing.Pen(Color.Black)
        {
            CustomEndCap = new AdjustableArrowCap(6, 8),
            LineJoin = LineJoin.Round,
            DashStyle = DashStyle.Solid,
            Width = 2
        };

        public SwimlaneSwitchConfiguration SwimlaneSwitchConfigOrNull
        {
            get => _monitoredSwimlaneSwitchConfig.Value;
            set => _monitoredSwimlaneSwitchConfig.Value = value;
        }

        public SequenceArrow() : base()
        {
            _monitoredSwimlaneSwitchConfig = new MonitoredProperty<SwimlaneSwitchConfiguration>(this);
            this.RenderStatePenColors = new System.Collections.Generic.Dictionary<Canvas.Items.CanvasItem.RenderState, Color>() {
                { RenderState.Default, ColorExtensions.GetFromHex("#4f7eb7") },
                { RenderState.Selected, Color.Blue },
                { RenderState.Hover, Color.Blue },
                { RenderState.Disabled, Color.DimGray },
                { RenderState.Error, Color.Green },
                { RenderState.Targeted, Color.MidnightBlue }
            };
            // Any path change rebuilds the swimlane switch markers, so they follow the arrow when
            // its points move.
            PathChanged += (s, e) => RefreshIntersectionAttachments();
        }
        public void RefreshIntersectionAttachments()
        {
            // Until the arrow is on a canvas, has a SinkItem, and its TargetItem sits in a
            // swimlane, existing markers are left exactly as they are.
            if (Canvas == null) { return; }
            if (SinkItem == null) { return; }
            if (TargetItem?.ParentSwimlane == null) { return; }
            
            // Only switch markers are dropped, so route labels and other attachments survive and
            // each refresh adds at most one new marker.
            Attachments = Attachments.Where(x => !(x is SwimlaneSwitchAttachment)).ToList();
            var lastIntersection = IntersectionT<SwimlaneSplitter>.GetLastIntersection(this, Canvas.SwimlaneContainer.Swimlanes);

            // Arrows into a join task end up with no marker, even when they cross lanes, because
            // the old ones were removed above.
            if (TargetItem is JoinTaskItem)
            {
                return;
            }
            else if (lastIntersection != null && TargetItem != null && SinkItem.ParentSwimlane != TargetItem.ParentSwimlane)
            {
                Attachments.Add(new SwimlaneSwitchAttachment(this, lastIntersection));
            }
            else if (lastIntersection != null && SinkItem.ParentSwimlane != Canvas.SwimlaneContainer.SwimlaneAtPointOrNull(TargetPoint))
            {
                Attachments.Add(new SwimlaneSwitchAttachment(this, lastIntersection));
            }
        }


        public bool StartsTransaction { get; set; }
        public bool EndsTransaction { get; set; }
        public bool InTransaction { get; set; }


        public override ValidationDirectionValues ValidationDirections => ValidationDirectionValues.Upstream | ValidationDirectionValues.Downstream;

        public override Pen Pen => DefaultPen;

        public override ArrowItem Copy()
        {
            return Copy(false);
        }

        /// <summary>
        /// Points are added one by one to the new arrow; with config false the swimlane switch
        /// configuration and Text are left unset, while Tag is deep-cloned in both modes.
        /// </summary>
        public override ArrowItem Copy(bool config)
        {
            var copy = new SequenceArrow();
            foreach (var point in Points)
            {
                copy.Points.Add(point);
            }
            //sinkitem and targetitem are now recalculated
            if (config)
            {
                copy.SwimlaneSwitchConfigOrNull = SwimlaneSwitchConfigOrNull;
                copy.Text = this.Text;
            }
            copy.Tag = DeepClone.Clone(this.Tag);

            return copy;

        }
      
        public override IList<ArrowAttachmentItem> Attachments
        {
            get
            {
                // Reading Attachments syncs the route label: one NamedRouteAttachment is added if
                // missing while SinkItem is a decision or unpinned user task, and otherwise only
                // the first one found is removed.
                if (SinkItem is DecisionTaskItem || (SinkItem is UserTaskItem && !((SinkItem as UserTaskItem).IsPinned)))
                {
                    if (!base.Attachments.OfType<NamedRouteAttachment>().Any())
                    {
                        base.Attachments.Add(new NamedRouteAttachment(this));
                    }
                }
                else
                {
                    if (base.Attachments.OfType<NamedRouteAttachment>().Any())
                    {
                        base.Attachments.Remove(base.Attachments.OfType<NamedRouteAttachment>().First());
                    }
                }
                return base.Attachments;
            }
        }

        /// <summary>
        /// Sequence arrows report that they can connect to any item type.
        /// </summary>
        public override bool CanConnectToType<T>()
        {
            return true;
        }
    }
}
