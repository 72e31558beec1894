/*
 * Base pane for admin details that edit one object in a property grid, with Revert and Save
 * buttons above it and a warning area between them. The constructor wires the grid's
 * PropertyChanged event to mark the pane changed and enable the buttons. A Save click awaits the
 * subclass's Save and, on success, clears IsChanged, disables both buttons and raises
 * OnChangesSaved. Subclasses bind values by assigning an adapter to amazingPropertyGrid and fill
 * the warning area with ClearWarningPanel and AddWarningControl.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls;
using ElbeRix.Controls.Designable;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework;
using ElbeRix.Framework.Localization;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    /// <summary>
    /// Shared admin pane that hosts a property grid with save and revert buttons; subclasses supply
    /// the adapter and implement Save.
    /// </summary>
    public class AdminDetailsGridView : AdminDetailsBase
    {
        #region Fields
        private System.ComponentModel.IContainer components;
        protected DesignableButton buttonSave;
        protected DesignableButton buttonRevert;
        private System.Windows.Forms.Panel panelContent;
        protected System.Windows.Forms.TableLayoutPanel warningPanel;
        protected System.Windows.Forms.TableLayoutPanel dataGridPanel;

        /// <summary>
        /// Edits are seen through this grid's PropertyChanged event, and its adapter's
        /// IsAllItemsValid decides whether Save is enabled; the adapter stays null until a subclass
        /// assigns one.
        /// </summary>
        protected AmazingPropertyGrid amazingPropertyGrid;
        #endregion

        #region Constructor
        protected AdminDetailsGridView()
        {
            // This has to run first, because the lines below use the controls it creates.
            this.InitializeComponent();

            // Design
            this.buttonSave.Design = CommonDesigns.ButtonDesign;
            this.buttonRevert.Design = CommonDesigns.ButtonDesign;

            // Events
            this.buttonSave.Click += async (s, e) => await this.ButtonSave_Click();
            // The button passes false, so a revert by the user raises OnChangesReverted.
            this.buttonRevert.Click += (s, e) => this.Revert(false);

            // Both buttons start disabled and only the grid's PropertyChanged event enables them.
            this.buttonSave.Enabled = this.buttonRevert.Enabled = false;
            this.amazingPropertyGrid.PropertyChanged += (a, b) =>
            {
                this.IsChanged = true;
                // Save stays disabled while any grid item is invalid, but revert is offered after
                // any edit.
                this.buttonSave.Enabled = this.amazingPropertyGrid.PropertyGridAdapter.IsAllItemsValid;
                this.buttonRevert.Enabled = true;
            };
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Only a true result from Save resets the changed state and raises OnChangesSaved.
        /// </summary>
        private async System.Threading.Tasks.Task ButtonSave_Click()
        {
            try
            {
                // A false result from Save leaves the changed state and buttons as they were, so
                // the user can retry or revert.
                if (await this.Save())
                {
                    this.IsChanged = false;
                    this.buttonSave.Enabled = this.buttonRevert.Enabled = false;
                    this.OnChangesSaved();
                }
            }
            catch (Exception xe)
            {
                // Exceptions are shown here rather than rethrown, because the async lambda on
                // Click has no caller to observe them.
                MessageBox.Show(xe.Message, "Save exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }
        #endregion

        #region Protected Methods
        protected override void Revert(bool silent)
        {
            this.IsChanged = false;

            // Clearing the adapter empties the grid; a subclass has to assign a new adapter to
            // show values again.
            this.amazingPropertyGrid.PropertyGridAdapter = null;

            this.buttonSave.Enabled = this.buttonRevert.Enabled = false;

            // Silent revert resets state without raising OnChangesReverted.
            if (!silent)
            {
                this.OnChangesReverted();
            }
        }
        #endregion

        #region Publics
        protected void ClearWarningPanel() =>
            this.warningPanel.Controls.Clear();
        /// <summary>
        /// Example: with two warnings already shown, Count is 2, so the new control goes to row 2,
        /// the third row.
        /// </summary>
        protected void AddWarningControl(Control control)
        {
            control.Dock = DockStyle.Fill;
            // Each warning goes into the next row, so rows keep the order the controls were added.
            this.warningPanel.Controls.Add(control, 0, this.warningPanel.Controls.Count);
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        #region Generated
        /// <summary>
        /// dataGridPanel holds one column: the button strip in row 0, the warning panel in row 1
        /// and the grid in row 3, with row 2 left empty.
        /// </summary>
        private void InitializeComponent()
        {
            buttonSave = new DesignableButton();
            buttonRevert = new DesignableButton();
            panelContent = new System.Windows.Forms.Panel();
            warningPanel = new System.Windows.Forms.TableLayoutPanel();
            dataGridPanel = new System.Windows.Forms.TableLayoutPanel();
            amazingPropertyGrid = new AmazingPropertyGrid();
            panelContent.SuspendLayout();
            warningPanel.SuspendLayout();
            dataGridPanel.SuspendLayout();
            SuspendLayout();
            // 
            // buttonSave
            // 
            buttonSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonSave.FlatAppearance.BorderSize = 0;
            buttonSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonSave.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            buttonSave.Location = new System.Drawing.Point(322, 3);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new System.Drawing.Size(75, 34);
            buttonSave.TabIndex = 1;
            buttonSave.Text = "Save";
            buttonSave.UseVisualStyleBackColor = true;
            // 
            // buttonRevert
            // 
            buttonRevert.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            buttonRevert.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonRevert.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            buttonRevert.Location = new System.Drawing.Point(3, 3);
            buttonRevert.Name = "buttonRevert";
            buttonRevert.Size = new System.Drawing.Size(75, 34);
            buttonRevert.TabIndex = 0;
            buttonRevert.Text = "Revert";
            buttonRevert.UseVisualStyleBackColor = true;
            // 
            // panelContent
            // 
            panelContent.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            panelContent.Controls.Add(buttonSave);
            panelContent.Controls.Add(buttonRevert);
            panelContent.Location = new System.Drawing.Point(0, 0);
            panelContent.Margin = new System.Windows.Forms.Padding(0);
            panelContent.Name = "panelContent";
            panelContent.Size = new System.Drawing.Size(400, 40);
            panelContent.TabIndex = 2;
            // 
            // dataGridPanel
            // 
            dataGridPanel.Controls.Add(panelContent, 0, 0);
            dataGridPanel.Controls.Add(warningPanel, 0, 1);
            dataGridPanel.Controls.Add(amazingPropertyGrid, 0, 3);
            dataGridPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            dataGridPanel.Location = new System.Drawing.Point(0, 0);
            dataGridPanel.Name = "dataGridPanel";
            dataGridPanel.Size = new System.Drawing.Size(400, 380);
            dataGridPanel.TabIndex = 3;
            // 
            // warningPanel
            // 
            warningPanel.Visible = true;
            warningPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            warningPanel.AutoScroll = true;
            warningPanel.AutoSize = true;
            warningPanel.Name = "warningPanel";
            warningPanel.Size = new System.Drawing.Size(400, 43);
            warningPanel.Location = new System.Drawing.Point(0, 43);
            warningPanel.Margin = new System.Windows.Forms.Padding(0);
            // 
            // amazingPropertyGrid
            // 
            amazingPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            amazingPropertyGrid.AutoScroll = true;
            amazingPropertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            amazingPropertyGrid.CategoryComparer = null;
            amazingPropertyGrid.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            amazingPropertyGrid.Location = new System.Drawing.Point(0, 43);
            amazingPropertyGrid.Margin = new System.Windows.Forms.Padding(0);
            amazingPropertyGrid.MinLabelWidth = 80;
            amazingPropertyGrid.Name = "amazingPropertyGrid";
            amazingPropertyGrid.PropertyGridAdapter = null;
            amazingPropertyGrid.Size = new System.Drawing.Size(400, 337);
            amazingPropertyGrid.TabIndex = 3;
            amazingPropertyGrid.WrapContents = false;
            // 
            // AdminDetailsGridView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(dataGridPanel);
            Name = "AdminDetailsGridView";
            Size = new System.Drawing.Size(400, 380);
            panelContent.ResumeLayout(false);
            warningPanel.ResumeLayout(false);
            dataGridPanel.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion
    }
}
