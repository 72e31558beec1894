using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// A <see cref="ReflectingPropertyGridAdapter"/> that shows the rows named in the given order
    /// first (by their shown name), the other rows after them in declaration order.
    /// </summary>
    public class SortedReflectingPropertyGridAdapter : ReflectingPropertyGridAdapter
    {
        private readonly List<string> order;

        public SortedReflectingPropertyGridAdapter(object target, List<string> order)
            : base(target)
        {
            this.order = order ?? new List<string>();
        }

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            return base.GetItems()
                .Select((item, index) => new { item, index, rank = order.IndexOf(item.Name) })
                .OrderBy(x => x.rank < 0 ? int.MaxValue : x.rank)
                .ThenBy(x => x.index)
                .Select(x => x.item)
                .ToList();
        }
    }
}
