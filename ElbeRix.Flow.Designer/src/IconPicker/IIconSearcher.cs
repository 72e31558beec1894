/*
 * Searches an icon source for icons that match a text filter.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.IconPicker
{
    public interface IIconSearcher
    {
        IEnumerable<Icon<TIconData>> Search<TIconData>(IIconsSource<TIconData> source, string filter);
    }
}
