using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.ExtendedQuery;

namespace ElbeRix.Flow.Designer.Controls.Monitoring.TreeGrid
{
    /// <summary>
    /// The columns of the monitoring task grid and their sort and grouping state. At most one
    /// column groups.
    /// </summary>
    public static class MonitoringGridColumns
    {
        public static List<MonitoringGridColumnInfo> ColumnInfos { get; } = new List<MonitoringGridColumnInfo>
        {
            new MonitoringGridColumnInfo("PeggedName", "Assignee", t => t.PeggedName),
            new MonitoringGridColumnInfo("Status", "Status", t => t.Status),
            new MonitoringGridColumnInfo("ProcessIdentity", "Process ID", t => t.ProcessIdentity),
            new MonitoringGridColumnInfo("HandoverIdentity", "Task ID", t => t.HandoverIdentity),
        };

        public static MonitoringGridColumnInfo GroupingColumnOrNull => ColumnInfos.FirstOrDefault(c => c.IsGrouping);

        public static List<MonitoringGridColumnInfo> NoneGroupingColumns => ColumnInfos.Where(c => !c.IsGrouping).ToList();

        /// <summary>
        /// The grouping column first, then every other sorted column.
        /// </summary>
        public static List<SharedOrderByField> OrderByFields =>
            ColumnInfos.Where(c => c.IsGrouping)
                .Concat(NoneGroupingColumns)
                .Where(c => c.SortGlyphDirection != SortOrder.None)
                .Select(c => new SharedOrderByField { Name = c.Name, Asc = c.SortGlyphDirection == SortOrder.Ascending })
                .ToList();
    }
}
