/*
 * Groups a container with its swimlanes, swimlane phases and canvas items. All four are set once
 * in the constructor and exposed as get-only properties, though the lists themselves can still be
 * changed.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.Data;

namespace ElbeRix.Flow.Designer
{
    public class DeserializedContainer
    {
        public DeserializedContainer(Container container, List<Swimlane> swimlanes, List<SwimlanePhase> swimlanePhases, List<CanvasItem> items)
        {
            Container = container;
            Swimlanes = swimlanes;
            SwimlanePhases = swimlanePhases;
            Items = items;
        }

        public Container Container { get; }

        public List<Swimlane> Swimlanes { get; }

        public List<SwimlanePhase> SwimlanePhases { get; }

        public List<CanvasItem> Items { get; }
    }
}
