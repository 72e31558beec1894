/*
 * Serves a detached set of items and swimlanes with no ObjectCanvas behind it, so Canvas is null.
 * The constructor copies the items into its own CanvasItemList and then points every given
 * swimlane's AllCanvasItems at that list, tying the lanes to this set.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Canvas.CanvasProviders
{
    public class OffscreenCanvasProvider : ICanvasProvider
    {
        private readonly SwimlaneMode? overrideSwimlaneMode;
        private readonly SwimlaneMode? defaultSwimlaneMode;

        public OffscreenCanvasProvider(List<Swimlane> swimlanes, IEnumerable<CanvasItem> items, SwimlaneMode? overrideSwimlaneMode, SwimlaneMode? defaultSwimlaneMode)
        {
            // Stored by reference, so later changes to the caller's list show here.
            Swimlanes = swimlanes;

            this.defaultSwimlaneMode = defaultSwimlaneMode;
            this.overrideSwimlaneMode = overrideSwimlaneMode;

            foreach (var i in items)
            {
                CanvasItems.Add(i);
            }

            foreach (var s in Swimlanes)
            {
                s.AllCanvasItems = CanvasItems;
            }
        }

        public CanvasItemList CanvasItems { get; } = new CanvasItemList();
        public IEnumerable<Swimlane> Swimlanes { get; }
        public ObjectCanvas Canvas => null;

        /// <summary>
        /// Uses the same precedence as the canvas-backed provider: override, then the item's parent
        /// lane, then the default. With none of them available it throws InvalidOperationException.
        /// </summary>
        public SwimlaneMode GetParentSwimlaneMode(CanvasItem item)
        {
            if(overrideSwimlaneMode.HasValue)
            {
                return overrideSwimlaneMode.Value;
            }
            if (item.ParentSwimlane != null)
            {
                return item.ParentSwimlane.SwimlaneMode;
            }
            if (defaultSwimlaneMode.HasValue)
            {
                return defaultSwimlaneMode.Value;
            }
            throw new InvalidOperationException("Missing swimlane mode.");
        }
    }

}
