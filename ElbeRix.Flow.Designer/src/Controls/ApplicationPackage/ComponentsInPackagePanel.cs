/*
 * Abstract base user control for a package component list: a title row with icon and info label, a
 * row of Add, Remove and Edit buttons, and a grid area that subclasses fill and wire up through
 * the protected accessors. The constructor builds the designer layout, creates its own presenter,
 * restyles the panels, hides the info label and starts with Remove and Edit disabled.
 * ApplicationPackageLocked records the lock state in a field that GridView_SelectionChanged
 * checks, so selection changes cannot re-enable buttons while the package is locked.
 */
using System;
using System.Windows.Forms;
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Interfaces;

namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage;

public abstract partial class ComponentsInPackagePanel : UserControl
{
    private bool PackageLocked;

    protected IApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }

    /// <summary>
    /// Each read constructs a new ProgressService bound to this control.
    /// </summary>
    protected ProgressService ProgressService => new(this);
    public Guid ApplicationPackageId { get; protected set; }

    #region UI properties

    protected Label ListTitle => ComponentsGroupNameLabel;
    protected Button AddButton => addButton;
    protected Button RemoveButton => removeButton;
    protected Button EditButton => editButton;
    protected PictureBox PictureBox => pictureBox;
    protected Panel GridPanel => gridPanel;
    protected Label InfoLabel => infoLabel;

    #endregion UI properties

    protected ComponentsInPackagePanel()
    {
        InitializeComponent();

        ApplicationPackagePresenter = new ApplicationPackageConfigurationPresenter();

        StylePanel();

        infoLabel.Visible = false;

        RemoveButton.Enabled = false;
        EditButton.Enabled = false;
    }

    /// <summary>
    /// Locking disables all three buttons; unlocking only clears the flag and leaves the buttons as
    /// they are, so callers set their enabled state afterwards.
    /// </summary>
    protected void ApplicationPackageLocked(bool locked)
    {
        PackageLocked = locked;

        if (PackageLocked)
        {
            addButton.Enabled = false;
            RemoveButton.Enabled = false;
            EditButton.Enabled = false;
        }
    }

    private void StylePanel()
    {
        topPanel.Padding = new Padding(10);
        // Grows the title row from its designer height, e.g. 19 + 20 = 39, to make room for the
        // 10-pixel padding.
        topPanel.Height += 20;

        buttonsPanel.Padding = new Padding(10, 5, 5, 10);
        buttonsPanel.Height += 10;

        gridPanel.Padding = new Padding(10, 5, 5, 10);
        buttonsPanel.Height += 10;

        addButton.FlatStyle = FlatStyle.Flat;
        addButton.FlatAppearance.BorderSize = 0;
        editButton.FlatStyle = FlatStyle.Flat;
        editButton.FlatAppearance.BorderSize = 0;
        removeButton.FlatStyle = FlatStyle.Flat;
        removeButton.FlatAppearance.BorderSize = 0;
    }

    protected virtual void GridView_SelectionChanged(DataGridView gridView)
    {
        // False when the grid is null or nothing is selected, which disables Remove and Edit.
        var anyRowSelected = gridView?.SelectedRows != null && gridView.SelectedRows.Count > 0;

        if (!PackageLocked)
        {
            RemoveButton.Enabled = anyRowSelected;
            EditButton.Enabled = anyRowSelected;
        }
    }
}
