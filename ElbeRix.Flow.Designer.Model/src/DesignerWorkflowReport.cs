/*
 * Describes a workflow report. It has public boolean switches for workflow, application, version
 * and publishing fields, all starting true and labelled through FriendlyName where a label is
 * given, and a pair of version-date filters that GetFilters builds on first use. The report name
 * passes to the DesignerDetailReport base.
 */
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Framework;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Model
{
    public class DesignerWorkflowReport : DesignerDetailReport
    {
        /// <summary>
        /// This is null until GetFilters first runs, and after that it holds the cached filter list
        /// that every call returns.
        /// </summary>
        private List<ReportFilter> Filters;
        [FriendlyName("Workflow ID")]
        public bool WorkflowID { get; set; } = true;
        [FriendlyName("Workflow Name")]
        public bool WorkflowName { get; set; } = true;
        [FriendlyName("Application Name")]
        public bool ApplicationName { get; set; } = true;
        [FriendlyName("Application Short Name")]
        public bool ApplicationShortName { get; set; } = true;
        [FriendlyName("Application Short Description")]
        public bool ApplicationShortDescription { get; set; } = true;
        [FriendlyName("Application Long Description")]
        public bool ApplicationLongDescription { get; set; } = true;
        public bool Monitored { get; set; } = true;
        [FriendlyName("Force Commit Message")]
        public bool ForceCommitMessage { get; set; } = true;
        [FriendlyName("Create Date")]
        public bool CreationDate { get; set; } = true;
        [FriendlyName("Latest Version")]
        public bool LastVersion { get; set; } = true;
        [FriendlyName("Commit Message")]
        public bool CommitMessage { get; set; } = true;
        [FriendlyName("Published By")]
        public bool Publisher { get; set; } = true;
        [FriendlyName("Published Date")]
        public bool PublishDate { get; set; } = true;

        public DesignerWorkflowReport(string name) : base(name)
        {
        }

        public override List<ReportFilter> GetFilters()
        {
            // The FROM and TO bounds both default to DateTime.Now read on the first call, so they
            // start equal. Because the list is cached, later calls keep those first values instead
            // of the current time.
            return Filters ?? (Filters = new List<ReportFilter>()
            {
                new ReportFilter("Version Date (FROM)", DateTime.Now, ReportFilterEnum.FILTER_FROM_DATE),
                new ReportFilter("Version Date (TO)", DateTime.Now, ReportFilterEnum.FILTER_TO_DATE),
            });
        }
    }
}
