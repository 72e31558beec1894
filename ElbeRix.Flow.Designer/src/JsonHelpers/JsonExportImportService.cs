/*
 * Runs JSON export and import for the admin screens: role trees, connector systems and custom
 * properties. Export goes through SerializeObject, with GetConnectorConfigForExport first letting
 * each connector rewrite its own configuration. Import goes through DeserializeString, which picks
 * the list type from the current admin task, and then Save, which casts the same objects back and
 * routes them to the matching create method. Role trees and properties are all validated before
 * any is saved. Connectors are saved one at a time through AdminDetailsSaveService. Parse and
 * validation errors are shown through the message box wrapper and stop the step that found them.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Controls.Admin;
using static ElbeRix.Flow.Designer.Controls.Admin.AdminMenu;
using ElbeRix.Flow.Designer.Controls.Admin.Details;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Engine.Model.Variables;
using Elberix.Flow.Studio.Common;
using ElbeRix.Framework.WinForms.Wrappers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.JsonHelpers
{
    public class JsonExportImportService
    {
        /// <summary>
        /// Built in the constructor from the progress service and presenter. Only connector imports
        /// use it.
        /// </summary>
        private readonly AdminDetailsSaveService adminDetailsSaveService;
        private readonly BasicAdminPresenter presenter;
        /// <summary>
        /// Settable so a different IMessageBox can take the place of the real dialogs.
        /// </summary>
        public IMessageBox MessageBoxWrapper { get; set; }
        public JsonExportImportService(BasicAdminPresenter presenter, IProgressService progressService)
        {
            this.presenter = presenter;
            MessageBoxWrapper = new MessageBoxWrapper();
            this.adminDetailsSaveService = new AdminDetailsSaveService(progressService, presenter);
        }

        /// <summary>
        /// Output is indented and null properties are dropped. For example, a flow variable
        /// property is written without Columns or TableValues.
        /// </summary>
        public string SerializeObject(IEnumerable<object> objects)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore
            };
            return JsonConvert.SerializeObject(objects, settings);
        }

        /// <summary>
        /// The objects must come from DeserializeString for the same task. Cast throws
        /// InvalidCastException if an element is of another type.
        /// </summary>
        public async Task Save(IEnumerable<object> objects, AdminTask currentTask)
        {
            switch (currentTask)
            {
                case AdminTask.Roles:
                    await CreateRoleTrees(objects.Cast<RoleTreeJson>().ToList());
                    break;
                case AdminTask.Systems:
                    await CreateConnectors(objects.Cast<ConnectorConfigurationJson>().ToList());
                    break;
                case AdminTask.Properties:
                    await CreateProperties(objects.Cast<CustomPropertyJson>().ToList());
                    break;
                case AdminTask.Users:
                    break;
            }
        }

        /// <summary>
        /// The catch covers any Newtonsoft.Json error, such as malformed JSON. The message is shown
        /// and an empty sequence is returned, so a following Save has nothing to do.
        /// </summary>
        public IEnumerable<object> DeserializeString(string text, AdminTask currentTask)
        {
            try
            {
                switch (currentTask)
                {
                    case AdminTask.Roles:
                        return JsonConvert.DeserializeObject<List<RoleTreeJson>>(text);
                    case AdminTask.Systems:
                        return JsonConvert.DeserializeObject<List<ConnectorConfigurationJson>>(text);
                    case AdminTask.Properties:
                        return JsonConvert.DeserializeObject<List<CustomPropertyJson>>(text);
                    case AdminTask.Users:
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBoxWrapper.Show(null, ex.Message,
                    "Failed to import file.",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            return Enumerable.Empty<object>();
        }

        /// <summary>
        /// If any tree fails validation, none is saved. After that, a failed save is reported and
        /// the loop goes on with the next tree, so only some trees may end up saved.
        /// </summary>
        private async Task CreateRoleTrees(IReadOnlyCollection<RoleTreeJson> roleTrees)
        {
            if (ValidateRoleTree(roleTrees))
                foreach (var role in roleTrees)
                {
                    try
                    {
                        await presenter.SaveRoleTreeAsync(role.ToShared());
                    }
                    catch (Exception ex)
                    {
                        MessageBoxWrapper.Show(null, "Failed to save role tree " + role.DisplayName + ", " + ex.Message,
                            "Import failed",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
        }

        /// <summary>
        /// Checks trees in order and stops at the first bad one, so only one message is shown per
        /// import.
        /// </summary>
        private bool ValidateRoleTree(IReadOnlyCollection<RoleTreeJson> roleTrees)
        {
            foreach (var roleTree in roleTrees)
            {
                if (string.IsNullOrWhiteSpace(roleTree.Name) || string.IsNullOrWhiteSpace(roleTree.DisplayName))
                {
                    MessageBoxWrapper.Show(null, "You must provide a Name and DisplayName for the role group!",
                        "Import failed",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return false;
                }
                if (roleTree.Roles == null || !roleTree.Roles.Any())
                {
                    MessageBoxWrapper.Show(null, "Role group " + roleTree.DisplayName + " does not contain any roles!",
                        "Import failed",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return false;
                }
            }

            return true;
        }

        private async Task CreateProperties(IReadOnlyCollection<CustomPropertyJson> propertyList)
        {
            // An exception in one property is reported and ends the import before the save pass,
            // so nothing is saved.
            foreach (var property in propertyList)
            {
                try
                {
                    // A null here means ToShared has already shown its own message.
                    var sharedProperty = property.ToShared();
                    if (sharedProperty == null)
                        return;

                    if (!WorkflowVariable.IsValidVariableName(sharedProperty.Name, false))
                    {
                        MessageBoxWrapper.Show(null, sharedProperty.Name + " is not a valid variable name", "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }
                    // A Table property must end up with at least one column after conversion.
                    if (sharedProperty.Type == SharedCustomPropertyType.Table && string.IsNullOrWhiteSpace(sharedProperty.Columns))
                    {
                        MessageBoxWrapper.Show(null,
                            "You must provide at least one column for the table for property " + property.Name + "!",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }
                    // When a table has columns, they must be unique and each must be a valid
                    // variable name.
                    if (sharedProperty.Type == SharedCustomPropertyType.Table && !string.IsNullOrWhiteSpace(sharedProperty.Columns))
                    {
                        var columns = sharedProperty.ColumnArray();
                        if (!ValidatePropertyColumns(columns))
                            return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxWrapper.Show(null, "Failed to save property " + property.Name + ", " + ex.Message,
                        "Failed to import file.",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }
            }

            // The save pass runs ToShared on each property a second time. Exceptions from the
            // presenter are not caught in this method and reach the caller of Save.
            foreach (var property in propertyList)
            {
                await presenter.SaveCustomPropertyAsync(property.ToShared());
            }
        }

        private bool ValidatePropertyColumns(IEnumerable<string> columns)
        {
            var columnList = columns.ToList();
            // Example: "a", "b", "a" forms a group "a" with count 2, so it counts as a duplicate.
            // The comparison is case-sensitive, so "A" and "a" are not duplicates.
            var duplicateColumns = columnList.GroupBy(x => x).Where(group => group.Count() > 1).Select(group => group.Key);
            if (duplicateColumns.Any())
            {
                MessageBoxWrapper.Show(null, "Column names must be unique!", "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
            foreach (var column in columnList)
            {
                if (!WorkflowVariable.IsValidVariableName(column, false))
                {
                    MessageBoxWrapper.Show(null, "Column name " + column + " is not a valid variable name!", "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Connectors go straight to the save service with no checks in this class. An exception
        /// from one save is not caught here and ends the loop.
        /// </summary>
        private async Task CreateConnectors(IReadOnlyCollection<ConnectorConfigurationJson> connectors)
        {
            foreach (var connector in connectors)
            {
                await adminDetailsSaveService.SaveConnectorConfiguration(connector.ToShared(), true);
            }
        }

        /// <summary>
        /// Looks up each connector by instance name in the admin session and lets it produce export
        /// forms of its configuration and its auth definition. A null ClientAuthDefinition is
        /// passed on as an empty dictionary.
        /// </summary>
        internal IEnumerable<ConnectorConfigurationJson> GetConnectorConfigForExport(IEnumerable<ConnectorConfigurationJson> connectorConfigurationsJson)
        {
            var exportList = new List<ConnectorConfigurationJson>();
            foreach (var connectorConfig in connectorConfigurationsJson)
            {
                var connector = presenter.AdminSession.WorkflowAdminSession.ConnectorProvider.GetConnectorByInstanceName(connectorConfig.Name);
                var connectorConfigForJsonExport = connector.ConfigurationForJsonExport(connectorConfig.Configuration);
                var connectorAuthConfigForJsonExport = connector.AuthConfigurationForJsonExport(connectorConfig.ClientAuthDefinition ?? new Dictionary<string, string>());
                if (connectorConfigForJsonExport == null || connectorAuthConfigForJsonExport == null)
                {
                    MessageBoxWrapper.Show(null, "Failed to export configuration " + connectorConfig.Name + ".", "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    // When either export form is null, that configuration is reported and left out
                    // of the returned list, and the rest still run.
                    continue;
                }

                // This overwrites Configuration and ClientAuthDefinition on the object passed in, so
                // the caller's item is changed as well as the returned list.
                connectorConfig.Configuration = connectorConfigForJsonExport;
                connectorConfig.ClientAuthDefinition = connectorAuthConfigForJsonExport;
                exportList.Add(connectorConfig);
            }

            return exportList;
        }
    }
}
