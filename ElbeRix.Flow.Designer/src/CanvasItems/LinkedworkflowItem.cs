/*
 * Draws a 42 by 42 image node that may start only association arrows, at most one, and never
 * receives an arrow. Its Configuration property reads null and discards any value written to it,
 * so stored data carrying that property still loads.
 */
using System;
using System.Drawing;
using ElbeRix.Flow.Designer.StepConfiguration;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    class LinkedworkflowItem : ImageItem
    {
        private static readonly MultiScaleImage DefaultImage = new MultiScaleImage("workflowuser", 32);

        public LinkedworkflowItem()
        {
            Size = new SizeF(42, 42);
        }

        public override MultiScaleImage Image => DefaultImage;

        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return arrowType == typeof(AssociationArrow);
        }

        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return false;
        }

        public override bool AcceptsIncomingConnections(Type arrowType)
        {
            return false;
        }


        /// <summary>
        /// Nothing set here reaches Tag, so a loaded subworkflow configuration is dropped, not
        /// kept.
        /// </summary>
        [Obsolete("Kept for deserialization")]
        public SubworkflowConfiguration Configuration
        {
            get => null;
            set { }
        }
    }
}
