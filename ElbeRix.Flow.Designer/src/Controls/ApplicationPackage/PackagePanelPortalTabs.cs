/*
 * Portal tabs list panel for an application package. ReloadTabs applies lock and portal state,
 * sets the package id and info label, keeps the configuration's tab list and refreshes the grid.
 * Add opens a tab picker anchored under the Add button; when the picker closes, AddTabs appends
 * tabs whose Id is not yet present, saves the tab codes and raises PortalTabsModified. Remove
 * drops the selected rows from PortalTabs, saves the codes and raises the same event; neither path
 * reloads the grid itself. Add is enabled only when the package is unlocked and the portal state
 * is None, and Remove also needs a selected row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Portal.Models;
using ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView;
using ElbeRix.Flow.Designer.Forms.ApplicationPackage;
using ElbeRix.Framework.Svg.Extensions;
using ElbeRix.Resource.Properties;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage;

public class PackagePanelPortalTabs : PackagePanelPortalTabsWorkaround
{
    private IContainer components;

    private AppPackagePortalTabsGridView GridView { get; }

    public event Action PortalTabsModified;
    /// <summary>
    /// Starts empty so AddTabs and RemoveButton_Click have a list before the first ReloadTabs.
    /// </summary>
    public List<TabBaseViewModel> PortalTabs { get; private set; } = new();
    public SharedApplicationPackagePortalState PortalState { get; private set; }

    /// <summary>
    /// Only tab codes are sent when saving; a null PortalTabs gives an empty list.
    /// </summary>
    private List<Guid> PortalTabsCodes => PortalTabs?.Select(t => t.Code).ToList() ?? new List<Guid>();

    public PackagePanelPortalTabs()
    {
        ListTitle.Text = "Portal tabs";

        GridView = new AppPackagePortalTabsGridView { Dock = DockStyle.Fill };
        GridView.SelectionChanged += (s, e) => GridView_SelectionChanged(s as DataGridView);
        GridPanel.Controls.Add(GridView);

        AddButton.Click += AddButton_Click;
        RemoveButton.Click += async (s, a) => await RemoveButton_Click();
        EditButton.Visible = false;

        PictureBox.Image = NcSvgResource.portal_tabs.SvgBytesAsBitmap(16);
    }

    public void ReloadTabs(SharedApplicationPackageConfiguration configuration)
    {
        var locked = configuration != null && configuration.Locked;
        
        ApplicationPackageLocked(locked);

        // A null configuration is treated as ApplicationPackageIsMissing.
        PortalState = configuration?.PortaleState ?? SharedApplicationPackagePortalState.ApplicationPackageIsMissing;

        if (!locked)
        {
            // E.g. PortalIsMissing disables Add even for an unlocked package.
            AddButton.Enabled = PortalState == SharedApplicationPackagePortalState.None;
        }
        else
        {
            RemoveButton.Enabled = false;
        }

        ApplicationPackageId = configuration?.Identifier ?? Guid.Empty;
        // Any state other than None shows the label: black for PortalIsMissing, red for the rest,
        // e.g. ApplicationPackageIsMissing.
        InfoLabel.Visible = PortalState != SharedApplicationPackagePortalState.None;
        InfoLabel.ForeColor = PortalState == SharedApplicationPackagePortalState.PortalIsMissing ? Color.Black : Color.Red;

        // The configuration's own list instance is kept, so later adds and removes change that
        // list directly.
        PortalTabs = configuration?.PortalTabs ?? new List<TabBaseViewModel>();
        GridView.Reload(PortalTabs);
    }

    private void AddButton_Click(object sender, EventArgs e)
    {
        try
        {
            var buttonLocation = AddButton.PointToScreen(new Point(AddButton.Width / 2, AddButton.Height));

            var tabsForm = new AddPortalTabsForm(ApplicationPackagePresenter, PortalTabs) { AnchorPoint = buttonLocation };
            // Runs whichever way the picker is closed; AddTabs returns early when nothing was
            // picked.
            tabsForm.Closed += async (se, ea) => await AddTabs(tabsForm.AddedTabs);
            tabsForm.Show();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Add portal tab exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private async Task RemoveButton_Click()
    {
        try
        {
            if (!GridView.SelectedRowsData.Any())
            {
                return;
            }

            // Each selected row's object is removed from PortalTabs before the codes are saved.
            GridView.SelectedRowsData.ForEach(r =>
            {
                PortalTabs.Remove(r);
            });

            await ApplicationPackagePresenter.SaveApplicationPackagePortalTabs(ApplicationPackageId, PortalTabsCodes);
            PortalTabsModified?.Invoke();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Remove tab exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private async Task AddTabs(IReadOnlyCollection<TabBaseViewModel> addedTabs)
    {
        try
        {
            if (addedTabs == null || !addedTabs.Any())
            {
                return;
            }

            // Duplicates are filtered by Id: with existing Ids A and B and picked Ids B and C,
            // only C is appended; if nothing is left, nothing is saved.
            var idsInUse = PortalTabs.Select(t => t.Id).ToList();
            var filteredAddedTabs = addedTabs.Where(z => !idsInUse.Contains(z.Id)).ToList();

            if (!filteredAddedTabs.Any())
            {
                return;
            }

            PortalTabs.AddRange(filteredAddedTabs);
            await ApplicationPackagePresenter.SaveApplicationPackagePortalTabs(ApplicationPackageId, PortalTabsCodes);
            PortalTabsModified?.Invoke();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Add tab exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    protected override void GridView_SelectionChanged(DataGridView gridView)
    {
        base.GridView_SelectionChanged(gridView);

        // Remove stays enabled only when the base rules allow it and the portal state is None.
        RemoveButton.Enabled = RemoveButton.Enabled && PortalState == SharedApplicationPackagePortalState.None;
    }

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
