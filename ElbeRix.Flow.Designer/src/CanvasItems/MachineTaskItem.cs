/*
 * Machine step node whose icon, iteration flag, tooltip and search all come from the
 * MachineStepConfiguration held in Tag, falling back to the base item when Tag holds none. Its
 * connection rules keep sequence flow and data flow apart. A sequence arrow may arrive or leave
 * only while every outgoing arrow is already a sequence arrow. A data arrow may leave only when
 * every incoming arrow is a data arrow and no sequence arrow leaves. Any number of arrows may come
 * in, and any number may go out except sequence arrows.
 */
using System;
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Framework.Search;
using ElbeRix.Flow.Designer.Tooltips;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class MachineTaskItem : ImageItem
    {
        static readonly MultiScaleImage defaultImage = new MultiScaleImage("machine-step", 32);
        static readonly MultiScaleImage readImage = new MultiScaleImage("machine-read-light", 32);
        static readonly MultiScaleImage triggerImage = new MultiScaleImage("machine-step-trigger", 32);

        public MachineTaskItem()
        {
            Size = new System.Drawing.SizeF(42, 42);
        }

        /// <summary>
        /// Counts as online when it feeds data into an online-seeded initial step;
        /// otherwise the base item decides.
        /// </summary>
        public override SwimlaneMode SwimlaneMode => this.IsDataSourceToOnlineSeededInitialStep() ? SwimlaneMode.Online : base.SwimlaneMode;
       
        public override MultiScaleImage Image
        {
            get
            {
                // Trigger wins over reversible: IsTrigger true gives the trigger image, otherwise
                // IsReversible true gives the read image, else the default; with no configuration
                // both are null and the default image is used.
                if (IsTrigger.HasValue)
                {
                    return IsTrigger.Value ? triggerImage : (IsReversible.HasValue && IsReversible.Value ? readImage : defaultImage);
                }
                else
                {
                    return (IsReversible.HasValue && IsReversible.Value ? readImage : defaultImage);
                }
            }
        }


        public MachineStepConfiguration Configuration => Tag as MachineStepConfiguration;
        public override bool? IsReversible => Configuration?.IsReversible;
        public bool? IsTrigger => Configuration?.IsTrigger;
        public override bool IsIterating => Configuration != null && Configuration.IsIterating;
        public override bool CanIterate => true;
        public override bool WantsToShowTooltip => Configuration != null;

        /// <summary>
        /// False when no configuration is attached, as for IsIterating.
        /// </summary>
        public bool ConfiguredForOnline => Configuration != null && Configuration.ConfiguredForOnline;

        public override ICanvasTooltipRenderer CreateTooltipRenderer()
        {
            // The tooltip lists at most the single cached output variable, or an empty list when
            // none is cached; without a configuration there is no renderer at all.
            return Configuration == null ? null : new VariableListTooltipRenderer(Configuration.CachedOutputVariable != null ?new[] { Configuration.CachedOutputVariable  }:new Engine.Model.Variables.WorkflowVariable[] { });
        }
      
        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return arrowType != typeof(SequenceArrow);
        }

        public override bool AcceptsIncomingConnections(Type arrowType)
        {
            // Non-sequence arrows are always accepted; a sequence arrow only while all outgoing
            // arrows are sequence arrows, which holds trivially when there are none.
            return arrowType != typeof(SequenceArrow) || OutboundConnections.All(c => c.Type == arrowType);
        }

        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            if (arrowType == typeof(DataArrow))
            {
                // Both checks pass on an unconnected item: All over no inbound arrows is true and
                // Any over no outbound arrows is false.
                return InboundConnections.All(c => c.Type == arrowType) && !OutboundConnections.Any(c => c.Type == typeof(SequenceArrow));
            }

            // For every other type, a sequence arrow needs all existing outgoing arrows to be
            // sequence arrows; any remaining type is accepted.
            return arrowType != typeof(SequenceArrow) || OutboundConnections.All(c => c.Type == arrowType);
        }

        public override bool AcceptsMultipleIncomingConnections(Type arrowType)
        {
            return true;
        }

        
        public override void RenderAsMiniature(Graphics g, float scale)
        {
            // The miniature is a gray ellipse filling the scaled bounds, e.g. an item at (100, 50)
            // of size 42 at scale 0.1 gives a 4.2-wide ellipse at (10, 5).
            g.FillEllipse(Brushes.Gray, X * scale, Y * scale, Width * scale, Height * scale);
        }

        /// <summary>
        /// Overload that also hands this item and the connector provider to the configuration's
        /// search; without a configuration it falls back to the base text search.
        /// </summary>
        public bool SearchForText(SearchCondition searchTerm, Connector.Designer.IConnectorProvider connectorProvider, out SearchMatch matchingText)
        {
            if (Configuration != null)
            {
                return Configuration.SearchForText(this, searchTerm, connectorProvider, out matchingText);
            }
            else
            {
                return base.SearchForText(searchTerm, out matchingText);
            }
        }
    }
}
