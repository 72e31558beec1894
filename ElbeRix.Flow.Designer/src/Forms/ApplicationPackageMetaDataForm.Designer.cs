using ElbeRix.Flow.Designer.Controls;

namespace ElbeRix.Flow.Designer.Forms
{
	partial class ApplicationPackageMetaDataForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationPackageMetaDataForm));
            this.headerPanel = new System.Windows.Forms.Panel();
            this.workflowIcon = new ElbeRix.Flow.Designer.Controls.WorkflowIconControl();
            this.applicationPackageNameLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.amazingPropertyGrid1 = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
            this.iconAndBackgroundControl = new ElbeRix.Flow.Designer.Controls.IconAndBackgroundControl();
            this.headerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.workflowIcon)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerPanel
            // 
            this.headerPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.headerPanel.Controls.Add(this.workflowIcon);
            this.headerPanel.Controls.Add(this.applicationPackageNameLabel);
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Location = new System.Drawing.Point(0, 0);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new System.Drawing.Size(382, 86);
            this.headerPanel.TabIndex = 0;
            // 
            // workflowIcon
            // 
            this.workflowIcon.EmptyImage = ((System.Drawing.Image)(resources.GetObject("workflowIcon.EmptyImage")));
            this.workflowIcon.Image = ((System.Drawing.Image)(resources.GetObject("workflowIcon.Image")));
            this.workflowIcon.ImageString = null;
            this.workflowIcon.Location = new System.Drawing.Point(12, 12);
            this.workflowIcon.Name = "workflowIcon";
            this.workflowIcon.OvalMode = false;
            this.workflowIcon.Size = new System.Drawing.Size(65, 65);
            this.workflowIcon.TabIndex = 1;
            this.workflowIcon.TabStop = false;
            // 
            // applicationPackageNameLabel
            // 
            this.applicationPackageNameLabel.AutoSize = true;
            this.applicationPackageNameLabel.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.applicationPackageNameLabel.Location = new System.Drawing.Point(88, 32);
            this.applicationPackageNameLabel.Name = "applicationPackageNameLabel";
            this.applicationPackageNameLabel.Size = new System.Drawing.Size(192, 21);
            this.applicationPackageNameLabel.TabIndex = 0;
            this.applicationPackageNameLabel.Text = "Application package name";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 435);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(382, 44);
            this.panel1.TabIndex = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cancelButton.Location = new System.Drawing.Point(295, 9);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = false;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.BackColor = System.Drawing.SystemColors.Control;
            this.okButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.okButton.Location = new System.Drawing.Point(214, 9);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "Save";
            this.okButton.UseVisualStyleBackColor = false;
            // 
            // amazingPropertyGrid1
            // 
            this.amazingPropertyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.amazingPropertyGrid1.AutoScroll = true;
            this.amazingPropertyGrid1.BackColor = System.Drawing.Color.White;
            this.amazingPropertyGrid1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.amazingPropertyGrid1.CategoryComparer = null;
            this.amazingPropertyGrid1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.amazingPropertyGrid1.Location = new System.Drawing.Point(-1, 198);
            this.amazingPropertyGrid1.MinLabelWidth = 80;
            this.amazingPropertyGrid1.Name = "amazingPropertyGrid1";
            this.amazingPropertyGrid1.PropertyGridAdapter = null;
            this.amazingPropertyGrid1.Size = new System.Drawing.Size(384, 238);
            this.amazingPropertyGrid1.TabIndex = 3;
            this.amazingPropertyGrid1.WrapContents = false;
            // 
            // iconAndBackgroundControl
            // 
            this.iconAndBackgroundControl.BackColor = System.Drawing.Color.White;
            this.iconAndBackgroundControl.BackgroundColorIndex = -1;
            this.iconAndBackgroundControl.IconStringName = null;
            this.iconAndBackgroundControl.Location = new System.Drawing.Point(12, 92);
            this.iconAndBackgroundControl.Name = "iconAndBackgroundControl";
            this.iconAndBackgroundControl.Size = new System.Drawing.Size(361, 96);
            this.iconAndBackgroundControl.TabIndex = 4;
            // 
            // ApplicationPackageMetaDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(382, 479);
            this.Controls.Add(this.iconAndBackgroundControl);
            this.Controls.Add(this.amazingPropertyGrid1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.headerPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(320, 400);
            this.Name = "ApplicationPackageMetaDataForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Application package metadata";
            this.Load += new System.EventHandler(this.ApplicationPackageMetaDataForm_Load);
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.workflowIcon)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Panel headerPanel;
		private System.Windows.Forms.Label applicationPackageNameLabel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid amazingPropertyGrid1;
        private IconAndBackgroundControl iconAndBackgroundControl;
        private WorkflowIconControl workflowIcon;
	}
}
