/*
 * Converts workflows between server text and designer objects: it deserializes server data into a
 * container, and it serializes canvas items, header, swimlanes and phases into one string.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.Data;

namespace ElbeRix.Flow.Designer
{
    public interface IWorkflowSerializer
    {
        DeserializedContainer DeserializeContainer(string serverData);

        string SerializeContent(IEnumerable<CanvasItem> items, WorkflowHeader header, IEnumerable<Swimlane> swimlanes, IEnumerable<SwimlanePhase> phases);
    }
}
