/*
 * Script step node: a 42 by 42 image whose ScriptTaskConfiguration lives in Tag and drives its
 * tooltip and search. Any arrow type may connect in or out, and several arrows may arrive, but
 * only data arrows may leave in numbers.
 */
using System;
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Tooltips;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    class ScriptTaskItem : ImageItem
    {
        public ScriptTaskItem()
        {
            Image = new MultiScaleImage("script", 32);
            Size = new SizeF(42, 42);
        }

        public ScriptTaskConfiguration Configuration
        {
            get => Tag as ScriptTaskConfiguration;
            set { Tag = value; }
        }

        public override bool AcceptsIncomingConnections(Type arrowType)
        {
            return true;
        }

        public override bool AcceptsMultipleIncomingConnections(Type arrowType)
        {
            return true;
        }

        /// <summary>
        /// A tooltip is offered only after the configuration has cached its output variables; the
        /// renderer then lists them.
        /// </summary>
        public override bool WantsToShowTooltip => Configuration?.CachedOutputVariables != null;

        public override ICanvasTooltipRenderer CreateTooltipRenderer()
        {
            return Configuration?.CachedOutputVariables != null ? new VariableListTooltipRenderer(Configuration.CachedOutputVariables) : null;
        }

        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return true;
        }

        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return arrowType == typeof(DataArrow);
        }

        /// <summary>
        /// Searches the configuration's content when one is attached, else the base item's text.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (Configuration != null)
            {
                return Configuration.SearchForText(searchTerm, out matchingText);
            }
            else
            {
                return base.SearchForText(searchTerm, out matchingText);
            }
        }
    }
}
