/*
 * Finds the machine tasks on a canvas that still need a connector mapping. The canvas items are
 * walked recursively into subworkflows, and the online-configured tasks kept are those whose
 * connector instance name the given provider does not list.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Connector.Designer;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Services
{
    public class CanvasItemConnectorMappingsService
    {
        public virtual List<MachineStepConfiguration> GetMachineStepConfigurationsRequiredConnectorsMappings(IEnumerable<CanvasItem> items, IConnectorProvider connectorProvider)
        {
            // Get all MachineTaskItems which require a connector mapping. These are tasks with configuration.ConnectorInstanceName != null which either not yet have any mapping or have outdated one
            if (items == null) return new List<MachineStepConfiguration>();
            // With no provider or no configurations nothing is reported, even if tasks name
            // connectors.
            if (connectorProvider?.Configurations == null || !connectorProvider.Configurations.Any()) return new List<MachineStepConfiguration>();
            
            // Example: a task naming connector "X" is returned when the provider's instance names
            // are "A" and "B", but not when "X" is among them.
            return GetAllMachineTaskItems(items).Where(t => t.Configuration?.ConnectorInstanceName != null && t.ConfiguredForOnline)
                .Where(t => connectorProvider.InstanceNames.All(n => n != t.Configuration.ConnectorInstanceName)).Select(m => m.Configuration).ToList();
        }

        /// <summary>
        /// Lazy: items are produced as the caller enumerates. Items that are not image items are
        /// ignored, and a subworkflow yields only its nested tasks, not itself.
        /// </summary>
        public virtual IEnumerable<MachineTaskItem> GetAllMachineTaskItems(IEnumerable<CanvasItem> items)
        {
            if (items == null)
            {
                yield break;
            }

            foreach (var item in items.OfType<ImageItem>())
            {
                if (item is SubworkflowItem subOrch)
                {
                    foreach (var task in GetAllMachineTaskItems(subOrch.AllCanvasItems.OfType<ImageItem>()))
                    {
                        yield return task;
                    }
                    continue;
                }

                if (item is MachineTaskItem task2)
                {
                    yield return task2;
                }
            }
        }
    }
}
