/*
 * Gives layout and drawing code one view over items, swimlanes and swimlane-mode lookup, whether
 * or not a canvas backs it.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Canvas.CanvasProviders
{

    public interface ICanvasProvider
    {
        CanvasItemList CanvasItems { get; }
        IEnumerable<Swimlane> Swimlanes { get; }
        ObjectCanvas Canvas { get; }

        SwimlaneMode GetParentSwimlaneMode(CanvasItem item);
    }

}
