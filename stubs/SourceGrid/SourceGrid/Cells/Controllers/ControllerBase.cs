// Stand-in for SourceGrid.Cells.Controllers: behaviours added to a grid.
using System.Collections;
using System.Collections.Generic;

namespace SourceGrid.Cells.Controllers
{
    public interface IController
    {
    }

    /// <summary>A behaviour that works through the grid's events; the base does nothing itself.</summary>
    public class ControllerBase : IController
    {
    }

    /// <summary>The behaviours a grid holds.</summary>
    public class ControllerContainer : IEnumerable<IController>
    {
        private readonly List<IController> controllers = new List<IController>();

        public void AddController(IController controller)
        {
            if (controller != null && !controllers.Contains(controller))
                controllers.Add(controller);
        }

        public void RemoveController(IController controller) => controllers.Remove(controller);

        public IEnumerator<IController> GetEnumerator() => controllers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
