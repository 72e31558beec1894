namespace ElbeRix.Flow.Designer.Forms
{
  partial class ColumnListEditorForm
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.columnListBox = new ElbeRix.Controls.ViewListBox.ViewListBox();
      this.propertyEditor = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.addColumnButton = new System.Windows.Forms.Button();
      this.removeColumnButton = new System.Windows.Forms.Button();
      this.flowHelpProvider1 = new ElbeRix.Flow.Designer.FlowHelpProvider();
      this.mapAllColumnsButton = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer1
      // 
      this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainer1.Location = new System.Drawing.Point(13, 38);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.columnListBox);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.propertyEditor);
      this.splitContainer1.Size = new System.Drawing.Size(658, 422);
      this.splitContainer1.SplitterDistance = 183;
      this.splitContainer1.TabIndex = 0;
      // 
      // columnListBox
      // 
      this.columnListBox.AutoScroll = true;
      this.columnListBox.BackColor = System.Drawing.Color.White;
      this.columnListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.columnListBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.columnListBox.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.columnListBox.Location = new System.Drawing.Point(0, 0);
      this.columnListBox.LockFirstRow = false;
      this.columnListBox.Margin = new System.Windows.Forms.Padding(0);
      this.columnListBox.Name = "columnListBox";
      this.columnListBox.SelectedIndex = -1;
      this.columnListBox.SelectedItem = null;
      this.columnListBox.Size = new System.Drawing.Size(658, 183);
      this.columnListBox.TabIndex = 0;
      this.columnListBox.WrapContents = false;
      // 
      // propertyEditor
      // 
      this.propertyEditor.AutoScroll = true;
      this.propertyEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.propertyEditor.CategoryComparer = null;
      this.propertyEditor.Dock = System.Windows.Forms.DockStyle.Fill;
      this.propertyEditor.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.propertyEditor.Location = new System.Drawing.Point(0, 0);
      this.propertyEditor.MinLabelWidth = 80;
      this.propertyEditor.Name = "propertyEditor";
      this.propertyEditor.PropertyGridAdapter = null;
      this.propertyEditor.Size = new System.Drawing.Size(658, 235);
      this.propertyEditor.TabIndex = 0;
      this.propertyEditor.WrapContents = false;
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.okButton.Location = new System.Drawing.Point(515, 475);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 1;
      this.okButton.Text = "OK";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.cancelButton.Location = new System.Drawing.Point(596, 475);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 2;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // addColumnButton
      // 
      this.addColumnButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.addColumnButton.FlatAppearance.BorderSize = 0;
      this.addColumnButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.addColumnButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.plus;
      this.addColumnButton.Location = new System.Drawing.Point(626, 9);
      this.addColumnButton.Name = "addColumnButton";
      this.addColumnButton.Size = new System.Drawing.Size(24, 23);
      this.addColumnButton.TabIndex = 3;
      this.addColumnButton.UseVisualStyleBackColor = true;
      this.addColumnButton.Click += new System.EventHandler(this.AddColumnButton_Click);
      // 
      // removeColumnButton
      // 
      this.removeColumnButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.removeColumnButton.FlatAppearance.BorderSize = 0;
      this.removeColumnButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.removeColumnButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.minus;
      this.removeColumnButton.Location = new System.Drawing.Point(647, 9);
      this.removeColumnButton.Name = "removeColumnButton";
      this.removeColumnButton.Size = new System.Drawing.Size(24, 23);
      this.removeColumnButton.TabIndex = 3;
      this.removeColumnButton.UseVisualStyleBackColor = true;
      this.removeColumnButton.Click += new System.EventHandler(this.RemoveColumnButton_Click);
      // 
      // mapAllColumnsButton
      // 
      this.mapAllColumnsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.mapAllColumnsButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
      this.mapAllColumnsButton.Location = new System.Drawing.Point(499, 9);
      this.mapAllColumnsButton.Margin = new System.Windows.Forms.Padding(2);
      this.mapAllColumnsButton.Name = "mapAllColumnsButton";
      this.mapAllColumnsButton.Size = new System.Drawing.Size(122, 23);
      this.mapAllColumnsButton.TabIndex = 4;
      this.mapAllColumnsButton.Text = "Add All Columns";
      this.mapAllColumnsButton.UseVisualStyleBackColor = true;
      this.mapAllColumnsButton.Click += new System.EventHandler(this.mapAllColumnsButton_Click);
      // 
      // ColumnListEditorForm
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(683, 510);
      this.Controls.Add(this.mapAllColumnsButton);
      this.Controls.Add(this.removeColumnButton);
      this.Controls.Add(this.addColumnButton);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.splitContainer1);
      this.flowHelpProvider1.SetHelpKeyword(this, "flow-studio/applications/workflow/user-step/data-grid");
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(548, 497);
      this.Name = "ColumnListEditorForm";
      this.flowHelpProvider1.SetShowHelp(this, true);
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Edit Columns";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ColumnListEditorForm_OnFormClosing);
      this.Load += new System.EventHandler(this.ColumnListEditorForm_OnLoad);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.SplitContainer splitContainer1;
    private ElbeRix.Controls.ViewListBox.ViewListBox columnListBox;
    private ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid propertyEditor;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button addColumnButton;
    private System.Windows.Forms.Button removeColumnButton;
    private ElbeRix.Flow.Designer.FlowHelpProvider flowHelpProvider1;
    private System.Windows.Forms.Button mapAllColumnsButton;
  }
}
