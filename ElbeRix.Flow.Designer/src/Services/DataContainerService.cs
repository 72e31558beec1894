/*
 * Converts between serialized strings, containers and canvas items through ModelSerializer.
 * GetContainers and GetDatas work in opposite directions, and GetItems merges every container's
 * items into one sequence.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Data;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Services
{
    public class DataContainerService
    {
        public virtual List<Container> GetContainers(IEnumerable<string> datas)
        {
            return datas.Select(ModelSerializer.DeserializeContainer).ToList();
        }

        public virtual IEnumerable<CanvasItem> GetItems(List<Container> containers)
        {
            // Deserialization is deferred until the returned sequence is enumerated.
            return containers.SelectMany(ModelSerializer.DeserializeItems);
        }

        public virtual List<string> GetDatas(List<Container> containers)
        {
            return containers.Select(ModelSerializer.SerializeContainer).ToList();
        }
    }
}
