/*
 * Adapts a live ObjectCanvas to ICanvasProvider, passing its items and its swimlane container's
 * lanes straight through.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Canvas.CanvasProviders
{
    public class DefaultCanvasProvider : ICanvasProvider
    {
        private readonly ObjectCanvas canvas;

        public DefaultCanvasProvider(ObjectCanvas canvas)
        {
            this.canvas = canvas;
        }

        public CanvasItemList CanvasItems => canvas.Items;

        public IEnumerable<Swimlane> Swimlanes => canvas.SwimlaneContainer.Swimlanes;

        public ObjectCanvas Canvas => canvas;

        /// <summary>
        /// Resolves in order: the canvas-wide ParentSwimlaneMode override if set, then the item's
        /// parent swimlane, then the canvas default. An item with no parent lane gets the default.
        /// </summary>
        public SwimlaneMode GetParentSwimlaneMode(CanvasItem item)
        {
            if (canvas.ParentSwimlaneMode.HasValue)
            {
                return canvas.ParentSwimlaneMode.Value;
            }
            return item.ParentSwimlane?.SwimlaneMode ?? canvas.DefaultSwimlaneMode;
        }
    }

}
