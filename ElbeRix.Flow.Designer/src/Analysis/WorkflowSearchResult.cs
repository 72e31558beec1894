/*
 * Pairs a search match with the canvas item it was found in; the constructor sets both, and
 * nothing changes them afterwards.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.Analysis
{
    public class WorkflowSearchResult
    {
        public WorkflowSearchResult(SearchMatch searchMatch, CanvasItem item)
        {
            Item = item;
            SearchMatch = searchMatch;
        }

        #region Properties

        public SearchMatch SearchMatch { get; private set; }

        public CanvasItem Item { get; private set; }

        #endregion
    }
}
