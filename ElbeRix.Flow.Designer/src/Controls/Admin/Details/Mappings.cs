/*
 * Builds CsvHelper class maps that choose the columns of admin report CSV exports from boolean
 * flags on a report options object. Each map constructor checks its flags in a fixed order. For
 * each flag that is set, it maps one member under a fixed header name and gives it the next free
 * column index, so column order follows the order of the if blocks and leaves no gaps. The
 * workflow maps also take an admin session, which their conversion delegates call as each row is
 * written to look up names, titles and descriptions. The three row classes at the end add the
 * extra members these maps read to shared server types.
 */
namespace ElbeRix.Flow.Designer.Controls.Admin.Details {
    using ElbeRix.Flow.Communication.DC;
    using ElbeRix.Flow.Communication.DC.Administration;
    using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
    using System;
    using CsvHelper.Configuration;
    using System.Linq;
    using ElbeRix.Flow.Client.Admin;
    using ElbeRix.Flow.Designer.Model;

    /// <summary>
    /// Maps rows that pair a user profile with one role; a column is written only when its flag on
    /// the report is set.
    /// </summary>
    public class RolesPerUserMap : ClassMap<RolesPerUserMapping> {

        /// <summary>
        /// Running column counter that starts at 0. Each mapped column takes the current value and
        /// then increments it, so the enabled columns get 0, 1, 2 and so on. For example, with only
        /// UserID and Active set, "User ID" gets index 0 and "Active" gets index 1.
        /// </summary>
        private int Index { get; set; }

        public RolesPerUserMap(DesignerRolePerUserReport report) {
            if (report.ID) {
                // An end index of -1 makes this a single-column mapping rather than an index
                // range.
                Map(x => x.VersionIdentifier).Index(Index++, -1).Name("ID");
            }

            if (report.UserID) {
                Map(x => x.Login).Index(Index++, -1).Name("User ID");
            }

            if (report.FullName) {
                Map(x => x.FullName).Index(Index++, -1).Name("Name");
            }

            if (report.RoleTag) {
                Map(x => x.Role.DisplayName).Index(Index++, -1).Name("Role tag");
            }

            if (report.Active) {
                // The boolean is written as "YES" or "NO" instead of the default true/false text.
                Map(x => x.Active)
                    .ConvertUsing(row => row.Active ? "YES" : "NO")
                    .Index(Index++, -1).Name("Active");
            }

            if (report.RolePath) {
                // Role tag and role path both read through the nested Role taken from the row.
                Map(x => x.Role.Path).ConvertUsing(row => row.Role.Path)
                    .Index(Index++, -1).Name("Role path");
            }
        }
    }

    /// <summary>
    /// Maps one user profile per row. It has fifteen optional columns, emitted in the order of the
    /// checks below.
    /// </summary>
    public class UserReportMap : ClassMap<SharedUserProfile> {

        private int Index { get; set; }

        public UserReportMap(DesignerUserReport report) {
            if (report.ID) {
                Map(x => x.VersionIdentifier).Index(Index++, -1).Name("ID");
            }

            if (report.UserID) {
                Map(x => x.Login).Index(Index++, -1).Name("User ID");
            }

            if (report.FullName) {
                Map(x => x.FullName).Index(Index++, -1).Name("Name");
            }

            if (report.Active) {
                Map(x => x.Active)
                    .ConvertUsing(row => row.Active ? "YES" : "NO")
                    .Index(Index++, -1).Name("Active");
            }

            if (report.AccessLevel) {
                Map(x => x.AccessLevel).Index(Index++, -1).Name("Access level");
            }

            if (report.Group) {
                Map(x => x.Group).Index(Index++, -1).Name("Group");
            }

            if (report.Type) {
                Map(x => x.Type).Index(Index++, -1).Name("Type");
            }

            if (report.SyncSource) {
                Map(x => x.SyncSource).Index(Index++, -1).Name("SyncSource");
            }

            if (report.Language) {
                Map(x => x.Language).Index(Index++, -1).Name("Language");
            }

            if (report.Culture) {
                Map(x => x.Culture).Index(Index++, -1).Name("Culture");
            }

            if (report.Email) {
                Map(x => x.Email).Index(Index++, -1).Name("E-mail");
            }

            if (report.AdAuthenticate) {
                // Written as "YES"/"NO" in the same way as the Active column.
                Map(x => x.AdAuthenticate)
                    .ConvertUsing(row => row.AdAuthenticate ? "YES" : "NO")
                    .Index(Index++, -1).Name("AdAuthenticate");
                }

            if (report.CreationDate) {
                Map(x => x.CreationDate).Index(Index++, -1).Name("Creation date");
            }

            if (report.LastLogin) {
                Map(x => x.LastLogin).Index(Index++, -1).Name("Last login");
            }

            if (report.NumberOfLogins) {
                Map(x => x.NumberOfLogins).Index(Index++, -1).Name("Number of login");
            }
        }
    }

    /// <summary>
    /// Workflow version report over the same row type as WorkflowMap. Here the latest version and
    /// commit message come from the row's Versions collection, and the metadata supplies only the
    /// creation date and the key used for the application name lookup.
    /// </summary>
    public class WorkflowVersionMap : ClassMap<WorkflowReportMapping> {

        private int Index { get; set; }

        public WorkflowVersionMap(DesignerWorkflowVersionReport report, IWorkflowAdminSession adminSession) {
            if (report.WorkflowID) {
                Map(x => x.Identifier).Index(Index++, -1).Name("Workflow ID");
            }

            if (report.WorkflowName) {
                // The name cell is not taken from the row's WorkflowName property. The session is
                // queried by Identifier each time a row is written.
                Map(x => x.WorkflowName).ConvertUsing(row => adminSession.GetWorkflowName(row.Identifier)).Index(Index++, -1).Name("Workflow name");
            }

            if (report.ApplicationName) {
                // The "DesignLanguage" metadata entry supplies the language for the default title
                // lookup. If the key is missing, the cell is blank and the session is not called.
                Map(x => x.ApplicationName).ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("DesignLanguage") ? adminSession.GetWorkflowDefaultTitle(row.Identifier, row.MetaData.ApplicationMetaData["DesignLanguage"]) : "")
                  .Index(Index++, -1).Name("Application name");
            }

            if (report.CreationDate) {
                Map(x => x.CreateDate)
                    .ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("CreatedDate") ? row.MetaData.ApplicationMetaData["CreatedDate"] : "")
                    .Index(Index++, -1).Name("Create date");
            }

            if (report.LastVersion) {
                Map(x => x.LatestVersion)
                    .ConvertUsing(row => {
                        // An empty Versions collection yields a blank cell before any element is
                        // read.
                        if (!row.Versions.Any()) {
                            return "";
                        }

                        // The first entry is taken as the latest, so this cell depends on the
                        // order of Versions.
                        var lastVersion = row.Versions.FirstOrDefault();

                        // Joins number, check-in user and time with ", ". For example, version 3
                        // gives "3, <user>, <time>", with the time formatted by interpolation in
                        // the current culture.
                        return $"{lastVersion.VersionNumber}, {lastVersion.CheckInUser}, {lastVersion.CheckInTime}";
                    })
                    .Index(Index++, -1).Name("Latest versions");
            }

            if (report.CommitMessage) {
                // Blank when there are no versions or when the first version's message is null.
                // Otherwise the first version's message is used.
                Map(x => x.LatestCommitMessage)
                    .ConvertUsing(row => row.Versions.Any() ? (row.Versions.FirstOrDefault().CommittMessageOrNull != null ? row.Versions.FirstOrDefault().CommittMessageOrNull : "") : "")
                    .Index(Index++, -1).Name("Latest commit messages");
            }
        }
    }

    /// <summary>
    /// Workflow report whose columns mostly read string entries of ApplicationMetaData directly and
    /// write a blank cell when a key is absent. Name, title and descriptions go through the admin
    /// session instead.
    /// </summary>
    public class WorkflowMap : ClassMap<WorkflowReportMapping> {

        private int Index { get; set; }

        public WorkflowMap(DesignerWorkflowReport report, IWorkflowAdminSession adminSession) {
            if (report.WorkflowID) {
                Map(x => x.Identifier).Index(Index++, -1).Name("Workflow ID");
            }

            if (report.WorkflowName) {
                Map(x => x.WorkflowName).ConvertUsing(row => adminSession.GetWorkflowName(row.Identifier)).Index(Index++, -1).Name("Workflow name");
            }

            if (report.ApplicationName) {
                Map(x => x.ApplicationName).ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("DesignLanguage") ? adminSession.GetWorkflowDefaultTitle(row.Identifier, row.MetaData.ApplicationMetaData["DesignLanguage"]) : "")
                  .Index(Index++, -1).Name("Application name");
            }

            if (report.ApplicationShortName) {
                Map(x => x.ApplicationShortName).ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("ApplicationShortName") ? row.MetaData.ApplicationMetaData["ApplicationShortName"] : "")
                  .Index(Index++, -1).Name("Application short name");
            }

            if (report.ApplicationShortDescription) {
                // Both description columns use the design language as the lookup language and
                // differ only in the description key passed to the session.
                Map(x => x.ApplicationShortDesc).ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("DesignLanguage") ? adminSession.GetWorkflowDefaultDescriptionOrEmpty(row.Identifier, row.MetaData.ApplicationMetaData["DesignLanguage"], "ApplicationShortDescription") : "")
                  .Index(Index++, -1).Name("Application short description");
            }

            if (report.ApplicationLongDescription) {
                Map(x => x.ApplicationLongDesc).ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("DesignLanguage") ? adminSession.GetWorkflowDefaultDescriptionOrEmpty(row.Identifier, row.MetaData.ApplicationMetaData["DesignLanguage"], "ApplicationLongDescription") : "")
                  .Index(Index++, -1).Name("Application long description");
            }

            if (report.Monitored) {
                Map(x => x.Monitored)
                   .ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("ParticipateInMonitoring") ? (row.MetaData.ApplicationMetaData["ParticipateInMonitoring"] == "TRUE" ? "YES" : "NO") : "NO")
                  .Index(Index++, -1).Name("Monitored");
            }

            if (report.ForceCommitMessage) {
                Map(x => x.ForceCommitMessage).ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("ForceCommitMessage") ? row.MetaData.ApplicationMetaData["ForceCommitMessage"] : "")
                  .Index(Index++, -1).Name("Force commit message");
            }

            if (report.CreationDate) {
                Map(x => x.CreateDate)
                    .ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("CreatedDate") ? row.MetaData.ApplicationMetaData["CreatedDate"] : "")
                    .Index(Index++, -1).Name("Create date");
            }

            if (report.LastVersion) {
                // Unlike the version map, the latest version here is the stored metadata string,
                // not built from Versions.
                Map(x => x.LatestVersion)
                    .ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("LatestVersion") ? row.MetaData.ApplicationMetaData["LatestVersion"] : "")
                    .Index(Index++, -1).Name("Latest version");
            }

            if (report.CommitMessage) {
                // Same null and empty handling as the version map's commit message column.
                Map(x => x.LatestCommitMessage)
                    .ConvertUsing(row => row.Versions.Any() ? (row.Versions.FirstOrDefault().CommittMessageOrNull != null ? row.Versions.FirstOrDefault().CommittMessageOrNull : "") : "")
                    .Index(Index++, -1).Name("Latest commit message");
            }

            if (report.Publisher) {
                Map(x => x.PublishedBy)
                    .ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("PublishedBy") ? row.MetaData.ApplicationMetaData["PublishedBy"] : "")
                    .Index(Index++, -1).Name("Published by");
            }

            if (report.PublishDate) {
                Map(x => x.PublishedDate)
                    .ConvertUsing(row => row.MetaData.ApplicationMetaData.ContainsKey("PublishedDate") ? row.MetaData.ApplicationMetaData["PublishedDate"] : "")
                    .Index(Index++, -1).Name("Published date");
            }
        }
    }

    /// <summary>
    /// Two optional columns; the "Type" header is filled from the Species member.
    /// </summary>
    public class ConnectorMap : ClassMap<SharedConnectorConfiguration> {

        private int Index { get; set; }

        public ConnectorMap(DesignerConnectorReport report) {
            if (report.ConnectorName) {
                Map(x => x.Name).Index(Index++, -1).Name("Name");
            }

            if (report.Type) {
                Map(x => x.Species).Index(Index++, -1).Name("Type");
            }
        }
    }


    /// <summary>
    /// User columns are read through the nested Profile, and connector columns from the inherited
    /// connector user settings.
    /// </summary>
    public class ConnectorPerUserMap : ClassMap<ConnectorPerUserMapping> {

        private int Index { get; set; }

        public ConnectorPerUserMap(DesignerConnectorPerUserReport report) {
            if (report.ID) {
                Map(x => x.Profile.VersionIdentifier).Index(Index++, -1).Name("ID");
            }

            if (report.UserID) {
                Map(x => x.Profile.Login).Index(Index++, -1).Name("User ID");
            }

            if (report.FullName) {
                Map(x => x.Profile.FullName).Index(Index++, -1).Name("Name");
            }

            if (report.ConnectorName) {
                Map(x => x.ConnectorInstance).Index(Index++, -1).Name("Connector");
            }

            if (report.ConnectorUserName) {
                Map(x => x.Username).Index(Index++, -1).Name("Connector User Name");
            }
        }
    }

    /// <summary>
    /// Row type shared by both workflow maps. Every one of these string properties is mapped with a
    /// conversion delegate that builds the cell from inherited members or the session, so the
    /// properties themselves need not be filled. Only Identifier is written as stored.
    /// </summary>
    public class WorkflowReportMapping : SharedFlowServerObject {
        public string WorkflowName { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationShortName { get; set; }
        public string ApplicationShortDesc { get; set; }
        public string ApplicationLongDesc { get; set; }
        public string Monitored { get; set; }
        public string ForceCommitMessage { get; set; }
        public string CreateDate { get; set; }
        public string LatestVersion { get; set; }
        public string LatestCommitMessage { get; set; }
        public string PublishedBy { get; set; }
        public string PublishedDate { get; set; }
    }

    /// <summary>
    /// Pairs one set of connector user settings with the profile of the user they belong to.
    /// </summary>
    public class ConnectorPerUserMapping : SharedConnectorUserSettings {
        public SharedUserProfile Profile { get; set; }
    }

    /// <summary>
    /// A user profile together with one role; the role tag and role path columns read from Role.
    /// </summary>
    public class RolesPerUserMapping : SharedUserProfile {
        public SharedRole Role { get; set; }
    }
}
