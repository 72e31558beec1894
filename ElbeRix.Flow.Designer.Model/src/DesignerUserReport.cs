/*
 * Describes a user report. It has public boolean switches for user fields, all starting true and
 * labelled through FriendlyName where a label is given, and a list of six filters that GetFilters
 * builds on first use. Each filter pairs a caption with a typed default value and a
 * ReportFilterEnum kind.
 */
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Framework;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Model
{
    public class DesignerUserReport : DesignerDetailReport
    {
        /// <summary>
        /// This stays null until the first GetFilters call fills it, and after that every call
        /// shares the one list.
        /// </summary>
        private List<ReportFilter> Filters;
        public bool ID { get; set; } = true;
        [FriendlyName("User ID")]
        public bool UserID { get; set; } = true;
        [FriendlyName("Full Name")]
        public bool FullName { get; set; } = true;
        public bool Active { get; set; } = true;
        [FriendlyName("Access Level")]
        public bool AccessLevel { get; set; } = true;
        public bool Group { get; set; } = true;
        public bool Type { get; set; } = true;
        public bool SyncSource { get; set; } = true;
        public bool Language { get; set; } = true;
        public bool Culture { get; set; } = true;
        [FriendlyName("E-mail")]
        public bool Email { get; set; } = true;
        [FriendlyName("AD Authenticate")]
        public bool AdAuthenticate { get; set; } = true;
        [FriendlyName("Creation Date")]
        public bool CreationDate { get; set; } = true;
        [FriendlyName("Last Login")]
        public bool LastLogin { get; set; } = true;
        [FriendlyName("Number of Logins")]
        public bool NumberOfLogins { get; set; } = true;

        public DesignerUserReport(string name) : base(name)
        {
        }

        public override List<ReportFilter> GetFilters()
        {
            // The list is created on the first call and then cached. Both date defaults take
            // DateTime.Now at that moment, so a report first asked for its filters at 09:00 keeps
            // 09:00 as its FROM default on every later call.
            return Filters ?? (Filters = new List<ReportFilter>()
            {
                new ReportFilter("Active Users", false, ReportFilterEnum.ACTIVE),
                new ReportFilter("User Type", SharedUserType.STAR_FLOW, ReportFilterEnum.TYPE),
                new ReportFilter("Access Level", SharedAccessLevel.READ_WRITE, ReportFilterEnum.ACCESS_LEVEL),
                new ReportFilter("Sync Source", SharedSyncSource.NONE, ReportFilterEnum.SYNC_SOURCE),
                new ReportFilter("Creation Date (FROM)", DateTime.Now, ReportFilterEnum.CREATION_DATE),
                new ReportFilter("Login Date (FROM)", DateTime.Now, ReportFilterEnum.LOGIN_DATE),
            });
        }
    }
}
