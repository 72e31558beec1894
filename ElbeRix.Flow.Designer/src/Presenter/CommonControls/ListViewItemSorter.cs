/*
 * Orders list-view rows by the text of one column, for use as a ListView item sorter.
 */
using System.Collections;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Presenter.CommonControls
{
    public class ListViewItemSorter : IComparer
    {
        public ListViewItemSorter()
        {
            SortColumn = 0;
            Order = SortOrder.Ascending;
        }

        public int SortColumn { get; set; }

        public SortOrder Order { get; set; }

        public int Compare(object x, object y)
        {

            // Both arguments must be ListViewItems that have a subitem at SortColumn.
            var itemx = x as ListViewItem;
            var itemy = y as ListViewItem;
            var textx = itemx.SubItems[SortColumn].Text;
            var texty = itemy.SubItems[SortColumn].Text;

            // The comparison is ordinal and case-sensitive, so "B" (66) sorts before "a" (97) when
            // ascending. Any Order other than Ascending, including None, reverses the result.
            return string.CompareOrdinal(textx, texty) * (Order == SortOrder.Ascending ? 1 : -1);
        }


    }
}
