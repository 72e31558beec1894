/*
 * Connectors list panel for an application package. ReloadConnectors takes a configuration,
 * replaces the connector list and package id, refreshes the grid and then applies the lock state.
 * Add opens a dialog anchored under the Add button and raises ConnectorsModified when the dialog
 * reports a connector was added, leaving it to the owner to fetch and reload. Remove takes the
 * selected connector name, drops the matching entry, saves the reduced list and reloads from a
 * freshly fetched configuration. Edit is hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView;
using ElbeRix.Flow.Designer.Forms.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage;

public class PackagePanelConnectors : PackagePanelConnectorsWorkaround
{
    private IContainer components;

    /// <summary>
    /// Raised without data after the add dialog reports a new connector; this panel does not reload
    /// itself on add.
    /// </summary>
    public event Action ConnectorsModified;

    private AppPackageConnectorsGridView GridView { get; }

    /// <summary>
    /// Initializes new instance of PackagePanelConnectors.
    /// </summary>
    public PackagePanelConnectors()
    {
        ListTitle.Text = "Connectors";

        // The grid is given the same presenter the base panel created.
        GridView = new AppPackageConnectorsGridView(ApplicationPackagePresenter) { Dock = DockStyle.Fill };
        GridPanel.Controls.Add(GridView);

        AddButton.Click += (s, e) => AddButton_Click();
        RemoveButton.Click += async (s, e) => await RemoveButton_Click();
        GridView.SelectionChanged += (s, e) => GridView_SelectionChanged(s as DataGridView);
        EditButton.Visible = false;

        PictureBox.Image = new MultiScaleImage("icon-systems", 16).GetImage();

        ConnectorConfigurations = new List<SharedApplicationPackageConnector>();
    }

    /// <summary>
    /// Configurations for selected application package connectors.
    /// </summary>
    public List<SharedApplicationPackageConnector> ConnectorConfigurations { get; private set; }

    #region UI actions

    private void AddButton_Click()
    {
        try
        {
            // Bottom centre of the Add button in screen coordinates; for a 43 by 27 button the
            // local point is (21, 27).
            var buttonLocation = AddButton.PointToScreen(new Point(AddButton.Width / 2, AddButton.Height));
            var addForm = new AddNewConnector(ProgressService, ApplicationPackageId)
            {
                AnchorPoint = buttonLocation
            };
            addForm.ConnectorAdded += () =>
            {
                ConnectorsModified?.Invoke();
            };
            addForm.Show();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Add connector exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private async Task RemoveButton_Click()
    {
        try
        {
            // The value of the first selected cell is taken as the connector name.
            var selectedConnectorName = GridView?.SelectedCells[0]?.Value; 
            if (selectedConnectorName == null)
            {
                return;
            }

            // Only the first connector whose NewConnectorName equals the cell text is removed.
            var removedindex = ConnectorConfigurations?.FindIndex(x => x.NewConnectorName == selectedConnectorName.ToString());
            if (removedindex == -1)
            {
                return;
            }

            ConnectorConfigurations?.RemoveAt(Convert.ToInt32(removedindex));
            // The whole remaining list is saved, then the configuration is read back so the grid
            // shows the stored state.
            await ApplicationPackagePresenter.SaveApplicationPackageConnectors(ApplicationPackageId, ConnectorConfigurations);

            var localConfig = await ApplicationPackagePresenter?.GetApplicationPackageConfiguration(ApplicationPackageId);
            await ReloadConnectors(localConfig);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Remove connector exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    #endregion UI actions

    #region Helper methods

    public async Task ReloadConnectors(SharedApplicationPackageConfiguration configuration)
    {
        // A null configuration counts as unlocked, with an empty connector list and Guid.Empty as
        // the package id.
        var locked = configuration != null && configuration.Locked;

        ConnectorConfigurations = configuration?.ConnectorConfigurations ?? new List<SharedApplicationPackageConnector>();
        ApplicationPackageId = configuration?.Identifier ?? Guid.Empty;

        await GridView.Reload(configuration);

        // Applied after the grid reload, so a locked package ends with all buttons disabled
        // whatever selection events the reload raised.
        ApplicationPackageLocked(locked);
    }

    #endregion Helper methods

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region WindowsDesignerGeneratedCode

    private void InitializeComponent()
    {
        components = new Container();
        AutoScaleMode = AutoScaleMode.Font;
    }

    #endregion WindowsDesignerGeneratedCode
}
