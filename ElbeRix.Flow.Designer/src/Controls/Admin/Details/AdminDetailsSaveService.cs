/*
 * Validates and saves a connector configuration through the presenter, showing problems in message
 * boxes through a replaceable wrapper. A name and species are required before the first save. A
 * null result or any error returns false, while warnings are shown and saving continues. For
 * configurations that are not connector services, connectors are reloaded and the saved one is
 * found by name and initialized. Its authentication details are then copied into the
 * configuration, which is saved a second time.
 */
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework.WinForms.Wrappers;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    public class AdminDetailsSaveService
    {
        private readonly IProgressService progressService;
        private readonly BasicAdminPresenter presenter;
        /// <summary>
        /// The public setter lets another IMessageBox replace the default set in the constructor.
        /// </summary>
        public IMessageBox MessageBoxWrapper { get; set; }

        public AdminDetailsSaveService(IProgressService progressService, BasicAdminPresenter presenter)
        {
            this.progressService = progressService;
            this.presenter = presenter;
            MessageBoxWrapper = new MessageBoxWrapper();
        }

        public async Task<bool> SaveConnectorConfiguration(SharedConnectorConfiguration connectorConfiguration, bool isNew)
        {
            if (string.IsNullOrWhiteSpace(connectorConfiguration.Name))
            {
                MessageBoxWrapper.Show(null, "Please provide a name for the connector!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (string.IsNullOrWhiteSpace(connectorConfiguration.Species))
            {
                MessageBoxWrapper.Show(null, $"Please provide species for the connector {connectorConfiguration.Name}!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            SharedConnectorValidationResults result = await progressService.ExecuteWithProgress(presenter.SaveConnectorConfigurationAsync(connectorConfiguration));
            // A null result ends with false and no message.
            if (result == null)
            {
                return false;
            }

            if (result.Errors.Any())
            {
                MessageBoxWrapper.Show(null, $"Unable to save the configuration.\r\n\r\n{string.Join("\r\n", result.Errors)}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (result.Warnings.Any())
            {
                // Warnings do not stop the flow, so the configuration counts as saved after this
                // message.
                MessageBoxWrapper.Show(null, $"Configuration saved, but there might be some issues with it\r\n\r\n{string.Join("\r\n", result.Warnings)}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Connector services skip re-initialization and return true after the first save.
            if (!connectorConfiguration.IsConnectorService)
            {
                try
                {
                    await progressService.ExecuteWithProgress(presenter.ReloadConnectorsAsync());
                    // The lookup uses the name, so it relies on the reload above. If no connector
                    // is found, the call below throws and the catch shows that exception's
                    // message.
                    IFlowConnector connector = presenter.AdminSession.WorkflowAdminSession.ConnectorProvider.GetConnectorByInstanceNameOrNull(connectorConfiguration.Name);
                    connector.Initialize(connectorConfiguration.Configuration, new FlowConnectorPrivateStorage(connector), connectorConfiguration.Name, connectorConfiguration.Id);
                    connectorConfiguration.RequiresAuthentication = connector.RequiresAuthentication;
                    connectorConfiguration.ClientAuthDefinition = connector.GetClientCredentials();
                    // For example, a "grant_type" of "authorization_code" gives Auth, while any
                    // other value or a missing key gives None.
                    if (connectorConfiguration.ClientAuthDefinition.ContainsKey("grant_type") && connectorConfiguration.ClientAuthDefinition["grant_type"].Equals("authorization_code"))
                    {
                        connectorConfiguration.ClientAuthDefinitionType = SharedClientAuthDefinitionType.Auth;
                    }
                    else
                    {
                        connectorConfiguration.ClientAuthDefinitionType = SharedClientAuthDefinitionType.None;
                    }
                    // The second save stores the derived authentication fields. Only a null result
                    // is checked here, and errors or warnings from this save are not shown.
                    result = await progressService.ExecuteWithProgress(presenter.SaveConnectorConfigurationAsync(connectorConfiguration));
                    if (result == null)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during reload, initialization or the second save is shown and
                    // yields false, even though the first save already succeeded.
                    MessageBoxWrapper.Show(null, ex.Message, "Failed to save connector", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }
    }
}
