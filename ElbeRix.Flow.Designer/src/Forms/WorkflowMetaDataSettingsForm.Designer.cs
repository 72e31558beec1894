namespace ElbeRix.Flow.Designer.Forms
{
  partial class WorkflowMetaDataSettingsForm
  {
    private System.ComponentModel.IContainer components = null;

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkflowMetaDataSettingsForm));
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.propertyGrid = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
      this.iconAndBackgroundControl = new ElbeRix.Flow.Designer.Controls.IconAndBackgroundControl();
      this.SuspendLayout();
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.okButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.okButton.Location = new System.Drawing.Point(214, 444);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(75, 23);
      this.okButton.TabIndex = 7;
      this.okButton.Text = "Save";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.cancelButton.Location = new System.Drawing.Point(295, 444);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 8;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // propertyGrid
      // 
      this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.propertyGrid.AutoScroll = true;
      this.propertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.propertyGrid.CategoryComparer = null;
      this.propertyGrid.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.propertyGrid.Location = new System.Drawing.Point(-1, 126);
      this.propertyGrid.MinLabelWidth = 80;
      this.propertyGrid.Name = "propertyGrid";
      this.propertyGrid.PropertyGridAdapter = null;
      this.propertyGrid.Size = new System.Drawing.Size(384, 312);
      this.propertyGrid.TabIndex = 15;
      this.propertyGrid.WrapContents = false;
      // 
      // iconAndBackgroundControl
      // 
      this.iconAndBackgroundControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.iconAndBackgroundControl.BackColor = System.Drawing.Color.White;
      this.iconAndBackgroundControl.BackgroundColorIndex = -1;
      this.iconAndBackgroundControl.IconStringName = "";
      this.iconAndBackgroundControl.Location = new System.Drawing.Point(9, 2);
      this.iconAndBackgroundControl.Name = "iconAndBackgroundControl";
      this.iconAndBackgroundControl.Size = new System.Drawing.Size(361, 118);
      this.iconAndBackgroundControl.TabIndex = 16;
      // 
      // WorkflowMetaDataSettingsForm
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(382, 479);
      this.Controls.Add(this.iconAndBackgroundControl);
      this.Controls.Add(this.propertyGrid);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(320, 400);
      this.Name = "WorkflowMetaDataSettingsForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Workflow metadata";
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid propertyGrid;
    private ElbeRix.Flow.Designer.Controls.IconAndBackgroundControl iconAndBackgroundControl;
  }
}
