/*
 * Describes a report on users and their roles. It has public boolean switches, all starting true,
 * each labelled for display through FriendlyName, and a filter list that GetFilters builds on
 * first use. The name passes straight to the DesignerDetailReport base.
 */
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Framework;
using System.ComponentModel;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Model
{
    public class DesignerRolePerUserReport : DesignerDetailReport
    {
        private List<ReportFilter> Filters;
        public bool ID { get; set; } = true;
        [FriendlyName("User ID")]
        public bool UserID { get; set; } = true;
        [FriendlyName("Full Name")]
        public bool FullName { get; set; } = true;
        public bool Active { get; set; } = true;
        [FriendlyName("Role Tag")]
        public bool RoleTag { get; set; } = true;
        [FriendlyName("Role Path")]
        public bool RolePath { get; set; } = true;

        public DesignerRolePerUserReport(string name) : base(name)
        {
        }

        public override List<ReportFilter> GetFilters()
        {
            // The list is built once and cached, so later calls return the same list and any edits
            // to its filters persist.
            return Filters ?? (Filters = new List<ReportFilter>()
            {
                new ReportFilter("Active Users", false, ReportFilterEnum.ACTIVE),
                new ReportFilter("Role", new SharedRole(), ReportFilterEnum.ROLE),
            });
        }
    }
}
