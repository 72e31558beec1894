namespace ElbeRix.Flow.Designer.Forms.ApplicationPackage
{
    partial class AddOrEditRoleForm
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
            this.packageRoleTree = new ElbeRix.Flow.Designer.Controls.ApplicationPackage.PackageRoleTree();
            this.closeButtonPanel = new System.Windows.Forms.Panel();
            this.closeButton = new System.Windows.Forms.Button();
            this.closeButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // packageRoleTree
            // 
            this.packageRoleTree.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.packageRoleTree.Location = new System.Drawing.Point(12, 12);
            this.packageRoleTree.Name = "packageRoleTree";
            this.packageRoleTree.Size = new System.Drawing.Size(404, 442);
            this.packageRoleTree.TabIndex = 0;
            // 
            // closeButtonPanel
            // 
            this.closeButtonPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButtonPanel.BackColor = System.Drawing.SystemColors.Window;
            this.closeButtonPanel.Controls.Add(this.closeButton);
            this.closeButtonPanel.Location = new System.Drawing.Point(12, 447);
            this.closeButtonPanel.Name = "closeButtonPanel";
            this.closeButtonPanel.Size = new System.Drawing.Size(404, 52);
            this.closeButtonPanel.TabIndex = 2;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(340, 13);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(61, 21);
            this.closeButton.TabIndex = 0;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // AddOrEditRoleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(428, 504);
            this.Controls.Add(this.closeButtonPanel);
            this.Controls.Add(this.packageRoleTree);
            this.Name = "AddOrEditRoleForm";
            this.Text = "AddRolesForm";
            this.closeButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ElbeRix.Flow.Designer.Controls.ApplicationPackage.PackageRoleTree packageRoleTree;
        private System.Windows.Forms.Panel closeButtonPanel;
        private System.Windows.Forms.Button closeButton;
    }
}
