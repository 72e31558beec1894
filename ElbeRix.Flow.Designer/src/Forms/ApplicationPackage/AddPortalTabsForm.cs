/*
 * Shows a pop-up list of portal tabs that can be added, leaving out tabs whose Id is already among
 * the given tabs and narrowing the rest by a case-insensitive search on InternalName. OnLoad
 * fetches all tabs from the presenter under the progress service and fills the grid, and each
 * change of the search text rebuilds the list from the stored tabs. The Add button copies the
 * grid's selected rows into AddedTabs and closes the form, so the caller reads AddedTabs after the
 * form closes; within this class it is assigned only there.
 */
using Elberix.Flow.Studio.Common;
using Elberix.Flow.Studio.Common.Forms;
using ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Flow.Communication.DC.Portal.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms.ApplicationPackage
{
    public class AddPortalTabsForm : PopUpForm
    {
        private IContainer components;
        private TextBox searchTextBox;
        private Label searchLabel;
        private AppPackagePortalTabsGridView tabsGridView;
        private Button addButton;
        private Label noTabsLabel;
        private ProgressService ProgressService { get; }
        private IApplicationPackageConfigurationPresenter Presenter{ get; }
        private List<TabBaseViewModel> AlreadyAddedTabs { get; }

        /// <summary>
        /// Filled in OnLoad and read by every ReloadGrid call.
        /// </summary>
        private List<TabBaseViewModel> AllTabs { get; set; }
        public List<TabBaseViewModel> AddedTabs { get; set; }

        private Label label;
        public AddPortalTabsForm(IApplicationPackageConfigurationPresenter applicationPackagePresenter,
            List<TabBaseViewModel> alreadyAddedTabs)
        {
            this.InitializeComponent();

            this.ProgressService = new ProgressService(this, 3);
            this.Presenter = applicationPackagePresenter;
            // A null list becomes an empty one, so the Id filter in ReloadGrid needs no null
            // check.
            this.AlreadyAddedTabs = alreadyAddedTabs ?? new List<TabBaseViewModel>();

            base.InitializePopUp(ArrowDirection.Up);
            // Hooked up after InitializeComponent has created the text box.
            this.searchTextBox.TextChanged += this.SearchTextBox_TextChanged;
        }

        private void SearchTextBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                this.ReloadGrid();
            }
            catch (Exception ex)
            {
                // Errors from rebuilding the list are shown to the user instead of escaping the
                // event handler.
                MessageBox.Show(ex.Message, "Search exception", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            this.AddedTabs = this.tabsGridView.SelectedRowsData;
            this.Close();
        }

        /// <summary>
        /// As an async void override, exceptions after the await reach only the catch below;
        /// base.OnLoad runs first so Load subscribers run before the fetch.
        /// </summary>
        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                IEnumerable<TabBaseViewModel> allTabs = await this.ProgressService.ExecuteWithProgress(this.Presenter.GetPortalTabs());
                // A null result becomes an empty list, which leads ReloadGrid to show the no-tabs
                // label.
                this.AllTabs = (allTabs ?? Enumerable.Empty<TabBaseViewModel>()).ToList();
                this.ReloadGrid();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Load exception", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void ReloadGrid()
        {
            // Each tab is checked against every already added tab by Id, so the cost grows with
            // both list sizes.
            List<TabBaseViewModel> tabsToShow = this.AllTabs.Where(t => !this.AlreadyAddedTabs.Any(a => a.Id.Equals(t.Id))).ToList();
            if (!string.IsNullOrEmpty(this.searchTextBox.Text))
            {
                // Both sides are lowercased, so for example the search "Sales" matches an
                // InternalName of "monthly-sales".
                tabsToShow = tabsToShow.Where(t => t.InternalName.ToLower().Contains(this.searchTextBox.Text.ToLower())).ToList();
            }
            // When nothing matches, the grid is hidden without being reloaded and Add is disabled,
            // so rows left in the hidden grid cannot be added.
            if (tabsToShow.Any())
            {
                this.tabsGridView.Visible = true;
                this.noTabsLabel.Visible = false;
                this.addButton.Enabled = true;
                this.tabsGridView.Reload(tabsToShow);
            }
            else
            {
                this.tabsGridView.Visible = false;
                this.noTabsLabel.Visible = true;
                this.addButton.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.searchTextBox = new System.Windows.Forms.TextBox();
            this.searchLabel = new System.Windows.Forms.Label();
            this.addButton = new System.Windows.Forms.Button();
            this.noTabsLabel = new System.Windows.Forms.Label();
            this.tabsGridView = new ElbeRix.Flow.Designer.Controls.ApplicationPackage.GridView.AppPackagePortalTabsGridView();
            this.label = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.tabsGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // searchTextBox
            // 
            this.searchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.searchTextBox.Location = new System.Drawing.Point(32, 34);
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.Size = new System.Drawing.Size(167, 20);
            this.searchTextBox.TabIndex = 0;
            // 
            // searchLabel
            // 
            this.searchLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchLabel.AutoSize = true;
            this.searchLabel.Location = new System.Drawing.Point(205, 37);
            this.searchLabel.Name = "searchLabel";
            this.searchLabel.Size = new System.Drawing.Size(41, 13);
            this.searchLabel.TabIndex = 1;
            this.searchLabel.Text = "Search";
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.addButton.Location = new System.Drawing.Point(171, 337);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 23);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // noTabsLabel
            // 
            this.noTabsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.noTabsLabel.AutoSize = true;
            this.noTabsLabel.BackColor = System.Drawing.Color.White;
            this.noTabsLabel.Location = new System.Drawing.Point(29, 60);
            this.noTabsLabel.Name = "noTabsLabel";
            this.noTabsLabel.Size = new System.Drawing.Size(77, 13);
            this.noTabsLabel.TabIndex = 5;
            this.noTabsLabel.Text = "No tabs to add";
            // 
            // tabsGridView
            // 
            this.tabsGridView.AllowUserToAddRows = false;
            this.tabsGridView.AllowUserToDeleteRows = false;
            this.tabsGridView.AllowUserToResizeRows = false;
            this.tabsGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabsGridView.BackgroundColor = System.Drawing.Color.White;
            this.tabsGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tabsGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.tabsGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.tabsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tabsGridView.ColumnHeadersVisible = false;
            this.tabsGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.tabsGridView.Location = new System.Drawing.Point(32, 60);
            this.tabsGridView.Name = "tabsGridView";
            this.tabsGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.tabsGridView.RowHeadersVisible = false;
            this.tabsGridView.RowTemplate.Height = 18;
            this.tabsGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.tabsGridView.Size = new System.Drawing.Size(214, 271);
            this.tabsGridView.TabIndex = 2;
            // 
            // label
            // 
            this.label.AutoSize = true;
            this.label.Location = new System.Drawing.Point(29, 15);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(89, 13);
            this.label.TabIndex = 6;
            this.label.Text = "Select Portal Tab";
            // 
            // AddPortalTabsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(258, 372);
            this.Controls.Add(this.label);
            this.Controls.Add(this.noTabsLabel);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.tabsGridView);
            this.Controls.Add(this.searchLabel);
            this.Controls.Add(this.searchTextBox);
            this.Name = "AddPortalTabsForm";
            this.Text = "AddPortalTabsForm";
            ((System.ComponentModel.ISupportInitialize)(this.tabsGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
