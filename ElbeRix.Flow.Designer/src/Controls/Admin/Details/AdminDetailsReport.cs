/*
 * Shows a report definition and its filters in a property grid and exports the chosen report to a
 * CSV file. Reload wraps the report object in a reflecting adapter and turns each supported
 * ReportFilter into an editor control whose change callback writes back into that filter's Filter
 * value. It nests those editors under a "Filters" node. Save dispatches on the report's runtime
 * type to an export method that fetches rows through Presenter, narrows them using the same
 * ReportFilter list, and passes rows plus a report-specific class map to WriteOutReport. Reload
 * must run before Save, because the Filter list and the date pickers stored on each filter are
 * state shared by both steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CsvHelper;
using CsvHelper.Configuration.Attributes;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.PropertyGrid.Model;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Util;


namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    public class AdminDetailsReport : AdminDetailsGridView
    {
        /// <summary>
        /// Set by Reload. Save and every export method cast it to the concrete report type chosen
        /// by the switch in Save.
        /// </summary>
        private DesignerDetailReport ReportView { get; set; }
        /// <summary>
        /// Obtained once per Reload. The same ReportFilter objects are mutated by the editor
        /// callbacks and later read by the export methods, so edits in the grid reach the export
        /// without any copy step.
        /// </summary>
        private List<ReportFilter> Filter { get; set; }
        /// <summary>
        /// Prepares the pane for one report. The inherited save button is relabelled as an export
        /// trigger and revert is hidden. The grid then gets an aggregate of the report's reflected
        /// properties and, when any filter editor exists, a nested filter section.
        /// </summary>
        public async Task Reload(DesignerDetailReport detailView)
        {
            ReportView = detailView;
            buttonSave.Text = "Export";
            buttonSave.Visible = true;
            buttonSave.Enabled = true;
            buttonRevert.Visible = false;
            IgnoreChanges = true;
            ReflectingPropertyGridAdapter refAdapter = new ReflectingPropertyGridAdapter(ReportView);
            // Name is hidden from the grid so it cannot be edited there. It is still read for the
            // save dialog title and the unsupported-report message.
            refAdapter.IgnoreProperties.Add(ReportView.GetType().GetProperty("Name"));

            Filter = ReportView.GetFilters();
            
            // Can involve a server round trip, because a SharedRole filter loads the role trees
            // before its editor can be built.
            IAmazingPropertyGridAdapter filterGridModel = await CreatePropertyGridModelOrNull(Filter);

            AdapterCollection aggregatedPropertyGridAdapter = new AdapterCollection();
            aggregatedPropertyGridAdapter.Add(refAdapter);
            // The adapter is null when no filter produced a control. The grid then shows only the
            // report's own properties.
            if (filterGridModel != null)
            {
                aggregatedPropertyGridAdapter.Add(filterGridModel);
            }

#pragma warning disable BMT003
            amazingPropertyGrid.PropertyGridAdapter = aggregatedPropertyGridAdapter;
#pragma warning restore BMT003

            // nameof(ReportView) evaluates to the fixed string "ReportView", so every report type
            // shares one stored label width and one resize handler key.
            amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(ReportView)));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(ReportView), amazingPropertyGrid);

        }

        /// <summary>
        /// Exports only when at least one public bool property of the report object is true. When
        /// none is, no dialog is shown and nothing is written.
        /// </summary>
        protected override async Task<bool> Save()
        {
            // Reads every public bool property by reflection, so any new bool property added to a
            // report class takes part in this check.
            bool isAnyDataExported = ReportView.GetType().GetProperties().Where(prop => prop.PropertyType == typeof(bool))
                .Any(prop => (bool)prop.GetValue(ReportView));

            if (isAnyDataExported == false) return false;

            using (SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = @"CSV Files (*.csv)|*.csv",
                Title = @"Save " + ReportView.Name + @" report...",
                InitialDirectory = LastPath
            })
            {

                // Cancelling the dialog skips the export and leaves LastPath unchanged.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The chosen file is already open when the switch runs, so the default case
                    // throws with it open. The using block still closes the writer, and LastPath
                    // is not updated because the exception skips that line.
                    using (StreamWriter stream = new StreamWriter(dialog.OpenFile(), Encoding.UTF8)) {
                        // Pattern matching on the runtime type selects the export method. A report
                        // type without a case reaches the default branch and throws
                        // NotSupportedException out of Save.
                        switch (ReportView)
                        {
                            case DesignerUserReport _:
                                await ExportUserReports(stream);
                                break;
                            case DesignerWorkflowReport _:
                                await ExportWorkflowReports(stream);
                                break;
                            case DesignerWorkflowVersionReport _:
                                await ExportWorkflowVersionReports(stream);
                                break;
                            case DesignerRolePerUserReport _:
                                await ExportRolesPerUserReport(stream);
                                break;
                            case DesignerConnectorReport _:
                                await ExportConnectorReport(stream);
                                break;
                            case DesignerConnectorPerUserReport _:
                                await ExportConnectorPerUserReport(stream);
                                break;
                            default:
                                throw new NotSupportedException($"Exporting of '{ReportView.Name}' is not implemented.");
                        }
                    }

                    // Remembers the folder through the full file path so the next dialog opens in
                    // the same place.
                    LastPath = Path.GetFullPath(dialog.FileName);
                }
            }

            // Save returns false on every path, whether or not a file was written.
            return false;
        }

        /// <summary>
        /// Builds editors one filter at a time, awaiting each in turn. Filters whose DefaultType
        /// has no matching case produce a null control and are left out. With no editors at all,
        /// the method returns null instead of an empty "Filters" node.
        /// </summary>
        private async Task<IAmazingPropertyGridAdapter> CreatePropertyGridModelOrNull(List<ReportFilter> filters)
        {
            List<PropertyGridModelItem> propertyGridModelItems = new();
            foreach (ReportFilter filter in filters)
            {
                Control filterControl = await CreateFilterControlOrNull(filter);
                // The item is created even for a null control but is added only when a control
                // exists.
                PropertyGridModelItem modelItem = CreatePropertyGridModelItem(filter.Name, filterControl);
                if (filterControl != null)
                {
                    propertyGridModelItems.Add(modelItem);
                }
            }

            PropertyGridModel fieldValueModel1 = CreatePropertyGridModel("Filters", new PropertyGridModel(propertyGridModelItems) {IsExpanded = true}, isExpanded: true);
            return propertyGridModelItems.Any() ? fieldValueModel1 : null;
        }

        /// <summary>
        /// Wraps a sub-adapter as the single child of a named node, which is how the filter list
        /// appears as one expandable "Filters" entry.
        /// </summary>
        private PropertyGridModel CreatePropertyGridModel(string name, IAmazingPropertyGridAdapter contentAdapter, bool isExpanded = false)
        {
            return new PropertyGridModel(new PropertyGridModelItem[] { new PropertyGridModelItem { Name = name, SubAdapter = contentAdapter } }) { IsExpanded = isExpanded };
        }

        /// <summary>
        /// Chooses the editor from the runtime type of DefaultType. For int, bool, DateTime and
        /// string, the editor is bound to the filter's current value. For the enum-like types and
        /// SharedRole, it is a list whose first entry is a plain object sentinel labelled "Not
        /// specified". The export methods check filter.Filter.GetType() against the expected type,
        /// so leaving or putting the sentinel there disables that filter.
        /// </summary>
        private async Task<Control> CreateFilterControlOrNull(ReportFilter filter)
        {
            Dictionary<object, string> possibleValuesAndNames;
            object selectedValue;
            switch (filter.DefaultType)
            {
                case int _:
                    // The callback stores whatever value the editor reports straight into
                    // filter.Filter. Exporters later cast that value, for example to bool for
                    // ACTIVE.
                    return CreateTypeControl(null, (val, script) => filter.Filter = val,
                        filter.Filter, filter.DefaultType.GetType(), true, filter);
                case bool _:
                    return CreateTypeControl(null, (val, script) => filter.Filter = val,
                        filter.Filter, filter.DefaultType.GetType(), true, filter);
                case DateTime _:
                    return CreateTypeControl(null, (val, script) => filter.Filter = val,
                        filter.Filter, filter.DefaultType.GetType(), true, filter);
                case string _:
                    return CreateTypeControl(null, (val, script) => filter.Filter = val,
                        filter.Filter, filter.DefaultType.GetType(), true, filter);
                // The sentinel goes in first and the enum values after it, so the key taken by
                // FirstOrDefault is the sentinel. The list therefore starts at "Not specified".
                case SharedUserType _:
                    possibleValuesAndNames = new()
                    {
                        { new object(), "Not specified" }
                    };
                    possibleValuesAndNames = possibleValuesAndNames
                        .Concat(Enum.GetValues(typeof(SharedUserType)).Cast<SharedUserType>().ToDictionary(t => (object) t, t => t.ToString()))
                        .ToDictionary(x => x.Key, x => x.Value);
                    selectedValue = possibleValuesAndNames.FirstOrDefault().Key;
                    return CreateTypeControl(possibleValuesAndNames, (val, script) => filter.Filter = val,
                        selectedValue, typeof(Enum));
                case SharedAccessLevel _:
                    possibleValuesAndNames = new()
                    {
                        { new object(), "Not specified" }
                    };
                    possibleValuesAndNames = possibleValuesAndNames
                        .Concat(Enum.GetValues(typeof(SharedAccessLevel)).Cast<SharedAccessLevel>().ToDictionary(t => (object) t, t => t.ToString()))
                        .ToDictionary(x => x.Key, x => x.Value);
                    selectedValue = possibleValuesAndNames.FirstOrDefault().Key;
                    return CreateTypeControl(possibleValuesAndNames, (val, script) => filter.Filter = val,
                        selectedValue, typeof(Enum));
                case SharedSyncSource _:
                    possibleValuesAndNames = new()
                    {
                        { new object(), "Not specified" }
                    };
                    possibleValuesAndNames = possibleValuesAndNames
                        .Concat(Enum.GetValues(typeof(SharedSyncSource)).Cast<SharedSyncSource>().ToDictionary(t => (object) t, t => t.ToString()))
                        .ToDictionary(x => x.Key, x => x.Value);
                    selectedValue = possibleValuesAndNames.FirstOrDefault().Key;
                    return CreateTypeControl(possibleValuesAndNames, (val, script) => filter.Filter = val,
                        selectedValue, typeof(Enum));
                case SharedRole _:
                    // Role trees are fetched each time an editor is built, under the progress
                    // service, and flattened into one role list sorted by DisplayName.
                    IEnumerable<SharedRoleTree> tree = await ProgressService.ExecuteWithProgress(Presenter.GetRoleTreesAsync());
                    List<SharedRole> roles = GetTreeChildrens(tree);
                    roles = roles.OrderBy(p => p.DisplayName).ToList();
                    possibleValuesAndNames = new()
                    {
                        { new object(), "Not specified" }
                    };
                    // ToDictionary throws on duplicate keys. GetTreeChildrens removes repeated
                    // role instances first, so each role object is added only once here.
                    possibleValuesAndNames = possibleValuesAndNames
                        .Concat(roles.ToDictionary(p => (object)p, p => p.DisplayName))
                        .ToDictionary(x => x.Key, x => x.Value);
                    selectedValue = possibleValuesAndNames.FirstOrDefault().Key;
                    return CreateTypeControl(possibleValuesAndNames, (val, script) => filter.Filter = val,
                        selectedValue, typeof(Enum));
            }

            return null;
            
        }

        /// <summary>
        /// Flattens every role of every tree node, with all its descendants, into one list.
        /// Distinct removes the repeats that GetRoleChildrens produces.
        /// </summary>
        private List<SharedRole> GetTreeChildrens(IEnumerable<SharedRoleTree> tree)
        {
            var result = new List<SharedRole>();
            foreach (var node in tree){
                foreach (var role in node.Roles)
                {
                    List<SharedRole> child = GetRoleChildrens(role);
                    result.AddRange(child);
                }
            }
            return result.Distinct().ToList();
        }
        /// <summary>
        /// Returns the role, its direct children, and recursively each child's own result. Children
        /// therefore appear more than once: for A with child B and grandchild C, the result is B,
        /// A, C, B, C. Distinct reduces this to B, A, C. The same instances are repeated, so
        /// reference equality is enough for Distinct.
        /// </summary>
        private List<SharedRole> GetRoleChildrens(SharedRole role)
        {
            var roleChildren = role.Children;
            var result = new List<SharedRole>(roleChildren ?? new List<SharedRole>()) { role };
            if (roleChildren != null && roleChildren.Count > 0)
            {
                foreach (var child in roleChildren)
                {
                    List<SharedRole> childReult = GetRoleChildrens(child);
                    result.AddRange(childReult);
                }
            }
            return result;
        }

        private PropertyGridModelItem CreatePropertyGridModelItem(string name, Control control)
        {
            PropertyGridModelItem result = new PropertyGridModelItem {Name = name, Control = control};
            return result;
        }

        /// <summary>
        /// Binds a TypeControl to a type and optional value list, then sets its initial value. For
        /// DateTime, a non-null filter is required, because its CurrentControl is assigned.
        /// </summary>
        private TypeControl CreateTypeControl(Dictionary<object, string> dict, TypeControlValueChanged typeControlValueChanged, object value, Type type, bool enabled = true, ReportFilter filter = null)
        {
            TypeControl control = new TypeControl { Enabled = enabled };
            control.Bind(type, dict, typeControlValueChanged);
            control.SetValue(value, false);
            if(type == typeof(bool))
            {
                // The checkbox is made two-state and its caption is kept empty. BoolTextChange
                // clears any text the control sets later, so only the grid label names the filter.
                control.Controls[0].TextChanged += BoolTextChange;
                control.BorderStyle = BorderStyle.None;
                control.Padding = new Padding(5,0,5,0);
                ((CheckBox)control.Controls[0]).ThreeState = false;
                ((CheckBox)control.Controls[0]).Text = "";
             }
            // The date picker starts unchecked, which leaves date filters off until the user ticks
            // them. Keeping the picker on the filter lets the exporters test Checked to know
            // whether the date applies.
            if (type == typeof(DateTime))
            {
                ((ElbeRix.Controls.TypeControls.SimpleTypes.DateTimeControl)control.Controls[0]).Checked = false;
                ((ElbeRix.Controls.TypeControls.SimpleTypes.DateTimeControl)control.Controls[0]).Format = DateTimePickerFormat.Short;
                filter.CurrentControl = control.Controls[0];
            }
            return control;
        }

        /// <summary>
        /// Runs on each text change of a bool checkbox and blanks the caption again.
        /// </summary>
        private void BoolTextChange(object sender, EventArgs e)
        {
            (sender as CheckBox).Text = "";
        }

        /// <summary>
        /// Reloads the workflow server objects on a pool thread, then copies identifier, metadata
        /// and version list of each into a mapping row used by both workflow exports.
        /// </summary>
        private async Task<List<WorkflowReportMapping>> GetWorkflowReportMapping()
        {
            await Task.Run(() => Presenter.AdminSession.WorkflowAdminSession.ReloadServerObjects(false));
            List<SharedFlowServerObject> sharedFlowServerObjects = Presenter.AdminSession.WorkflowAdminSession.ServerObjects.ToList();
            
            return sharedFlowServerObjects.ConvertAll(x => new WorkflowReportMapping()
            {
                Identifier = x.Identifier,
                MetaData = x.MetaData,
                Versions = x.Versions
            });
        }
        /// <summary>
        /// Fetches user profiles and chains a Where clause for each active filter. Each foreach
        /// iteration gets its own filter variable, so every lambda reads its own filter. The
        /// predicates run lazily, once for Any and again when the records are written.
        /// </summary>
        private async Task ExportUserReports(StreamWriter stream)
        {
            var usersProfiles = await ProgressService.ExecuteWithProgress(Presenter.GetUserProfilesAsync());
            foreach (ReportFilter filter in Filter)
            {
                switch (filter.FilterType)
                {
                    case ReportFilterEnum.ACTIVE:
                        // A false ACTIVE value adds no condition, so inactive users are included
                        // too rather than being the only ones kept.
                        if((bool)filter.Filter)
                        {
                            usersProfiles = usersProfiles.Where(x => x.Active);
                        }
                        break;
                    case ReportFilterEnum.TYPE:
                        // The sentinel "Not specified" value is a plain object, so this type check
                        // fails and no condition is added.
                        if (filter.Filter.GetType() == typeof(SharedUserType))
                        {
                            usersProfiles = usersProfiles.Where(x => x.Type == (SharedUserType)filter.Filter);
                        }
                        break;
                    case ReportFilterEnum.ACCESS_LEVEL:
                        if (filter.Filter.GetType() == typeof(SharedAccessLevel))
                        {
                            usersProfiles = usersProfiles.Where(x => x.AccessLevel == (SharedAccessLevel)filter.Filter);
                        }
                        break;
                    case ReportFilterEnum.SYNC_SOURCE:
                        if (filter.Filter.GetType() == typeof(SharedSyncSource))
                        {
                            usersProfiles = usersProfiles.Where(x => x.SyncSource == (SharedSyncSource)filter.Filter);
                        }
                        break;
                    case ReportFilterEnum.CREATION_DATE:

                        if (((DateTimePicker)filter.CurrentControl).Checked)
                        {
                            // Only the calendar day is compared. A profile created at 08:00 on the
                            // chosen day passes even when the picker holds 15:00, so the bound is
                            // inclusive.
                            usersProfiles = usersProfiles.Where(x => x.CreationDate.Date >= ((DateTime)filter.Filter).Date);
                        }
                        break;
                    case ReportFilterEnum.LOGIN_DATE:
                        if (((DateTimePicker)filter.CurrentControl).Checked)
                        {
                            usersProfiles = usersProfiles.Where(x => x.LastLogin.Date >= ((DateTime)filter.Filter).Date);
                        }
                        break;
                }
            }
            
            WriteOutReport(stream, usersProfiles, usersProfiles.Any(), new UserReportMap((DesignerUserReport)ReportView));
        }
        /// <summary>
        /// Produces one row per user and role pair, so a user with no roles produces no row. The
        /// ACTIVE and ROLE filters then narrow those rows.
        /// </summary>
        private async Task ExportRolesPerUserReport(StreamWriter stream)
        {
            var usersProfilesWithRoles = await ProgressService.ExecuteWithProgress(Presenter.GetUserProfilesWithRolesAsync());
            List<RolesPerUserMapping> list = new List<RolesPerUserMapping>();
            foreach (var usersProfilesWithRole in usersProfilesWithRoles)
            {
                foreach (var sharedRole in usersProfilesWithRole.Roles)
                {
                    list.Add(new RolesPerUserMapping()
                    {
                        VersionIdentifier = usersProfilesWithRole.UserProfile.VersionIdentifier,
                        Login = usersProfilesWithRole.UserProfile.Login,
                        Active = usersProfilesWithRole.UserProfile.Active,
                        FullName = usersProfilesWithRole.UserProfile.FullName,
                        Role = sharedRole
                    });
                }
            }

            IEnumerable<RolesPerUserMapping> rolesPerUserMappings = list.AsEnumerable();
            foreach (ReportFilter filter in Filter)
            {
                switch (filter.FilterType)
                {
                    case ReportFilterEnum.ACTIVE:
                        if ((bool)filter.Filter)
                        {
                            rolesPerUserMappings = rolesPerUserMappings.Where(x => x.Active);
                        }
                        break;
                    case ReportFilterEnum.ROLE:
                        if (filter.Filter.GetType() == typeof(SharedRole))
                        {
                            // Roles are matched by Path rather than by instance, because the role
                            // chosen in the editor comes from a separate role tree fetch.
                            rolesPerUserMappings = rolesPerUserMappings.Where(x => x.Role.Path == ((SharedRole)filter.Filter).Path);
                        }
                        break;
                }
            }

            WriteOutReport(stream, rolesPerUserMappings, rolesPerUserMappings.Any(), new RolesPerUserMap((DesignerRolePerUserReport)ReportView));
        }
        /// <summary>
        /// Writes every connector configuration. No filters are applied to this report.
        /// </summary>
        private async Task ExportConnectorReport(StreamWriter stream)
        {
            List<SharedConnectorConfiguration> sharedConfigurations =
                await ProgressService.ExecuteWithProgress(Presenter.GetConnectorConfigurationsAsync());

            WriteOutReport(stream, sharedConfigurations, sharedConfigurations.Any(), new ConnectorMap((DesignerConnectorReport)ReportView));
        }
        /// <summary>
        /// Flattens the per-profile connector settings into one row per profile and connector.
        /// </summary>
        private async Task ExportConnectorPerUserReport(StreamWriter stream)
        {
            Dictionary<string, SharedProfileConnectorsUserSettings> settings =
                await ProgressService.ExecuteWithProgress(Presenter.GetProfileConnectorsUserSettingsAsync());
            var list = new List<ConnectorPerUserMapping>();
            foreach (var item in settings)
            {
                foreach (SharedConnectorUserSettings itemConnectors in item.Value.Connectors)
                {
                    list.Add(new ConnectorPerUserMapping()
                    {
                        Profile = item.Value.Profile,
                        ConnectorInstance = itemConnectors.ConnectorInstance,
                        Username = itemConnectors.Username
                    });
                }
            }
            IEnumerable<ConnectorPerUserMapping> connectorPerUserMappings = list.AsEnumerable();
            foreach (ReportFilter filter in Filter)
            {
                switch (filter.FilterType)
                {
                    case ReportFilterEnum.ACTIVE:
                        if ((bool)filter.Filter)
                        {
                            connectorPerUserMappings = connectorPerUserMappings.Where(x => x.Profile.Active);
                        }
                        break;
                    case ReportFilterEnum.NAME:
                        if (((string)filter.Filter).Length > 0)
                        {
                            // A case-insensitive substring match on the connector instance name.
                            // An empty string skips the condition.
                            connectorPerUserMappings = connectorPerUserMappings.Where(x => x.ConnectorInstance.ToLower().Contains(((string)filter.Filter).ToLower()));
                        }
                        break;
                }
            }

            WriteOutReport(stream, connectorPerUserMappings, connectorPerUserMappings.Any(), new ConnectorPerUserMap((DesignerConnectorPerUserReport)ReportView));
        }
        /// <summary>
        /// Only the date filters apply here. They compare the check-in day of the first entry in
        /// each object's version list, and objects with no versions are excluded whenever a date
        /// filter is active.
        /// </summary>
        private async Task ExportWorkflowReports(StreamWriter stream)
        {
            List<WorkflowReportMapping> allReports = await GetWorkflowReportMapping();

            

            WorkflowMap map = new WorkflowMap((DesignerWorkflowReport)ReportView, Presenter.AdminSession.WorkflowAdminSession);
            IEnumerable<WorkflowReportMapping> enumerableReportfilter = allReports.AsEnumerable();
            foreach (ReportFilter filter in Filter)
            {
                switch (filter.FilterType)
                {
                    case ReportFilterEnum.FILTER_FROM_DATE:
                        if (((DateTimePicker)filter.CurrentControl).Checked)
                        {
                            enumerableReportfilter = enumerableReportfilter.Where(x => x.Versions.Any() && x.Versions.FirstOrDefault().CheckInTime.Date >= ((DateTime)filter.Filter).Date);
                        }
                        break;
                    case ReportFilterEnum.FILTER_TO_DATE:
                        if (((DateTimePicker)filter.CurrentControl).Checked)
                        {
                            // Both bounds are inclusive on the day: a check-in on the "to" day
                            // itself still passes.
                            enumerableReportfilter = enumerableReportfilter.Where(x => x.Versions.Any() && ((DateTime)filter.Filter).Date >= x.Versions.FirstOrDefault().CheckInTime.Date);
                        }
                        break;
                }
            }
            WriteOutReport(stream, enumerableReportfilter, enumerableReportfilter.Any(), map);
        }
        /// <summary>
        /// Filters run twice. The first pass narrows the workflow objects, judging dates by the
        /// first listed version, so an object dropped here never has its other versions fetched.
        /// Each remaining object then yields one row per version, newest first, and the second pass
        /// judges each row by that row's own version.
        /// </summary>
        private async Task ExportWorkflowVersionReports(StreamWriter stream)
        {
            List<WorkflowReportMapping> allReports = await GetWorkflowReportMapping();
            IEnumerable<WorkflowReportMapping> enumerableReportfilter = ApplyFiltersToEnumerable(allReports.AsEnumerable());

            List<WorkflowReportMapping> filteredReportsversions = new List<WorkflowReportMapping>();

            foreach (WorkflowReportMapping report in enumerableReportfilter)
            {
                // GetAllVersions runs on a pool thread for each workflow in turn, so the export
                // time grows with the number of workflows that pass the first filter pass.
                foreach (SharedFlowServerObjectVersion version in (await Task.Run(() => Presenter.AdminSession.WorkflowAdminSession.GetAllVersions(report.Identifier, false))).OrderByDescending(x => x.VersionNumber))
                {
                    filteredReportsversions.Add(new WorkflowReportMapping()
                    {
                        Identifier = report.Identifier,
                        MetaData = report.MetaData,
                        Versions = new List<SharedFlowServerObjectVersion>() { version }
                    });
                }
            }

            // Reapplying ID and NAME gives the same result as before, because identifier and name
            // are copied unchanged into every version row.
            enumerableReportfilter = ApplyFiltersToEnumerable(filteredReportsversions.AsEnumerable());
            WorkflowVersionMap map = new WorkflowVersionMap((DesignerWorkflowVersionReport)ReportView, Presenter.AdminSession.WorkflowAdminSession);
            WriteOutReport(stream, enumerableReportfilter, enumerableReportfilter.Any(), map);
        }
        /// <summary>
        /// Adds a lazy condition per filter type. ID and NAME are case-insensitive substring
        /// matches skipped for an empty string. NAME looks up the workflow name for each row every
        /// time the sequence is enumerated.
        /// </summary>
        private IEnumerable<WorkflowReportMapping> ApplyFiltersToEnumerable(IEnumerable<WorkflowReportMapping> reportsfilter)
        {
            foreach (ReportFilter filter in Filter)
            {
                switch (filter.FilterType)
                {
                    case ReportFilterEnum.ID:
                        if (((string)filter.Filter).Length > 0)
                        {
                            reportsfilter = reportsfilter.Where(x => x.Identifier.ToString().ToLower().Contains(((string)filter.Filter).ToString().ToLower()));
                        }
                        break;
                    case ReportFilterEnum.NAME:
                        if (((string)filter.Filter).Length > 0)
                        {
                            reportsfilter = reportsfilter.Where(row => Presenter.AdminSession.WorkflowAdminSession.GetWorkflowName(row.Identifier).ToLower().Contains(((string)filter.Filter).ToString().ToLower()));
                        }
                        break;
                    case ReportFilterEnum.FILTER_FROM_DATE:
                        if (((DateTimePicker)filter.CurrentControl).Checked)
                        {
                            reportsfilter = reportsfilter.Where(x => x.Versions.Any() && x.Versions.FirstOrDefault().CheckInTime.Date >= ((DateTime)filter.Filter).Date);
                        }
                        break;
                    case ReportFilterEnum.FILTER_TO_DATE:
                        if (((DateTimePicker)filter.CurrentControl).Checked)
                        {
                            reportsfilter = reportsfilter.Where(x => x.Versions.Any() && ((DateTime)filter.Filter).Date >= x.Versions.FirstOrDefault().CheckInTime.Date);
                        }
                        break;
                }
            }
            return reportsfilter;
        }
        /// <summary>
        /// The class map decides which columns are written. When the caller reports no data, a
        /// single comment line is written instead of records, so the file has no header row.
        /// </summary>
        private void WriteOutReport(StreamWriter stream, IEnumerable data, bool anyData, CsvHelper.Configuration.ClassMap classMap)
        {
            using (CsvWriter csvWriter = new CsvWriter(stream))
            {
                csvWriter.Configuration.RegisterClassMap(classMap);

                if(anyData)
                {
                    csvWriter.WriteRecords(data);
                }
                else
                {
                    csvWriter.WriteComment("No data was found.");
                }
                
            }
        }
        #region Designer generated code

        /// <summary>
        /// Restyles the inherited save and revert buttons and sets the control's scaling base.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(229)))));
            this.buttonSave.FlatAppearance.BorderSize = 0;
            this.buttonSave.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(190)))), ((int)(((byte)(249)))));
            this.buttonSave.Size = new System.Drawing.Size(75, 0);
            // 
            // buttonRevert
            // 
            this.buttonRevert.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(229)))));
            this.buttonRevert.FlatAppearance.BorderSize = 0;
            this.buttonRevert.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(190)))), ((int)(((byte)(249)))));
            this.buttonRevert.Size = new System.Drawing.Size(75, 0);
            // 
            // AdminDetailsReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "AdminDetailsReport";
            this.ResumeLayout(false);

        }

        #endregion Designer generated code

        /// <summary>
        /// Starts at the Documents folder under the expanded user profile path and is replaced
        /// after each completed export. It lives on the instance, so a new pane starts again from
        /// Documents.
        /// </summary>
        private string LastPath { get; set; } = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents");
    }
}
