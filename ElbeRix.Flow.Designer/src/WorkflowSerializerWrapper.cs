/*
 * Adapts the static ModelSerializer to the IWorkflowSerializer interface, passing each call
 * straight through.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.Data;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer
{
    public class WorkflowSerializerWrapper : IWorkflowSerializer
    {
        /// <summary>
        /// Deserializes the container first, then reads swimlanes, phases and items from it. The
        /// items are copied into a list before all four parts are bundled into the result.
        /// </summary>
        public DeserializedContainer DeserializeContainer(string serverData)
        {
            var container = ModelSerializer.DeserializeContainer(serverData);
            var swimLanes = ModelSerializer.DeserializeSwimlanes(container);
            var swimLanesPhases = ModelSerializer.DeserializeSwimLanePhases(container);
            var items = ModelSerializer.DeserializeItems(container).ToList();
            return new DeserializedContainer(container, swimLanes, swimLanesPhases, items);
        }

        public string SerializeContent(IEnumerable<CanvasItem> items, WorkflowHeader header, IEnumerable<Swimlane> swimlanes,
             IEnumerable<SwimlanePhase> phases)
        {
            return ModelSerializer.SerializeCore(items, header, swimlanes, phases);
        }
    }
}
