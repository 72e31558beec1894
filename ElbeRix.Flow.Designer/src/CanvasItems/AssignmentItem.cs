/*
 * Canvas node for an assignment step whose AssignmentConfiguration is kept in Tag. It takes any
 * number of incoming arrows of any type and one outgoing arrow of any type, and it takes several
 * outgoing arrows only when they are data arrows. Its tooltip lists the configuration's cached
 * output variables, and search runs against the configuration when one is present.
 */
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Framework.Search;
using ElbeRix.Flow.Designer.Tooltips;
using System.Linq;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class AssignmentItem : ImageItem
    {
        public AssignmentItem() : base()
        {
            Image = new MultiScaleImage("assignment", 32);
            Size = new System.Drawing.SizeF(42, 42);
        }

        public AssignmentConfiguration Configuration
        {
            get => Tag as AssignmentConfiguration;
            set { Tag = value; }
        }

        /// <summary>
        /// Requires a configuration with at least one assignment; whether a renderer is actually
        /// produced depends separately on CachedOutputVariables.
        /// </summary>
        public override bool WantsToShowTooltip => Configuration != null && Configuration.Assignments.Any();

        public override ICanvasTooltipRenderer CreateTooltipRenderer()
        {
            if (Configuration != null && Configuration.CachedOutputVariables != null)
            {
                // When the cache is unset this method returns null, even if WantsToShowTooltip is
                // true.
                return new VariableListTooltipRenderer(Configuration.CachedOutputVariables);
            }
            return null;
        }

        public override bool AcceptsIncomingConnections(System.Type arrowType)
        {
            return true;
        }

        public override bool AcceptsMultipleIncomingConnections(System.Type arrowType)
        {
            return true;
        }

        public override bool AcceptsOutgoingConnections(System.Type arrowType)
        {
            return true;
        }

        public override bool AcceptsMultipleOutgoingConnections(System.Type arrowType)
        {
            // Any arrow type may leave this item, but only DataArrow may do so more than once, so
            // every other arrow type is limited to a single outgoing connection.
            return arrowType == typeof(DataArrow);
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (Configuration != null)
            {
                return Configuration.SearchForText(searchTerm, out matchingText);
            }
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
