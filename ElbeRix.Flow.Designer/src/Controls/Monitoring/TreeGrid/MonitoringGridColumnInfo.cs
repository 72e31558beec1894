using System;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Monitoring;

namespace ElbeRix.Flow.Designer.Controls.Monitoring.TreeGrid
{
    /// <summary>
    /// One column of the monitoring task grid: the task field it shows (Name is the field's
    /// property name, which the server sorts by), and how the user sorted or grouped it.
    /// </summary>
    public class MonitoringGridColumnInfo
    {
        public MonitoringGridColumnInfo(string name, string headerText, Func<SharedMonitoringTask, object> value)
        {
            Name = name;
            HeaderText = headerText;
            Value = value;
        }

        public string Name { get; }

        public string HeaderText { get; }

        public Func<SharedMonitoringTask, object> Value { get; }

        /// <summary>
        /// The grouping column sits first and is sorted before every other column.
        /// </summary>
        public bool IsGrouping { get; set; }

        public SortOrder SortGlyphDirection { get; set; }
    }
}
