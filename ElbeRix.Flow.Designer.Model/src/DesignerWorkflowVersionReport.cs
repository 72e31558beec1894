/*
 * Describes a workflow version report. It has boolean switches for six workflow and version
 * fields, all starting true, and four filters that GetFilters builds on first use and caches.
 */
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Framework;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Model
{
    public class DesignerWorkflowVersionReport : DesignerDetailReport
    {
        private List<ReportFilter> Filters;
        [FriendlyName("Workflow ID")]
        public bool WorkflowID { get; set; } = true;
        [FriendlyName("Workflow Name")]
        public bool WorkflowName { get; set; } = true;
        [FriendlyName("Application Name")]
        public bool ApplicationName { get; set; } = true;
        [FriendlyName("Create Date")]
        public bool CreationDate { get; set; } = true;
        [FriendlyName("Latest Version")]
        public bool LastVersion { get; set; } = true;
        [FriendlyName("Commit Message")]
        public bool CommitMessage { get; set; } = true;

        public DesignerWorkflowVersionReport(string name) : base(name)
        {
        }

        public override List<ReportFilter> GetFilters()
        {
            // The ID and name filters start with empty-string values, beside the FROM and TO
            // version-date range. The list is made once, so DateTime.Now is read only on the first
            // call and both dates start equal.
            return Filters ?? (Filters = new List<ReportFilter>()
            {
                new ReportFilter("Workflow ID (Contains)", "", ReportFilterEnum.ID),
                new ReportFilter("Workflow Name (Contains)", "", ReportFilterEnum.NAME),
                new ReportFilter("Version Date (FROM)", DateTime.Now, ReportFilterEnum.FILTER_FROM_DATE),
                new ReportFilter("Version Date (TO)", DateTime.Now, ReportFilterEnum.FILTER_TO_DATE),
            });
        }
    }
}
