/*
 * Source of icons, grouped under string keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.IconPicker
{
    public interface IIconsSource<TIconData>
    {
        IEnumerable<IGrouping<string, Icon<TIconData>>> Icons();
    }
}
