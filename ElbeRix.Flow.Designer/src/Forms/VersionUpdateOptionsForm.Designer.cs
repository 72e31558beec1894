namespace ElbeRix.Flow.Designer.Forms
{
    partial class VersionUpdateOptionsForm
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
            this.updateTransitiveDependenciesCheckBox = new System.Windows.Forms.CheckBox();
            this.updateIncludedWorkflowsCheckBox = new System.Windows.Forms.CheckBox();
            this.updateLinkedWorkflowsCheckBox = new System.Windows.Forms.CheckBox();
            this.updateSuitcaseItemsCheckBox = new System.Windows.Forms.CheckBox();
            this.publishWorkflowsCheckBox = new System.Windows.Forms.CheckBox();
            this.commitTextBox = new System.Windows.Forms.TextBox();
            this.commitCommentLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // updateTransitiveDependenciesCheckBox
            // 
            this.updateTransitiveDependenciesCheckBox.AutoSize = true;
            this.updateTransitiveDependenciesCheckBox.Checked = true;
            this.updateTransitiveDependenciesCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.updateTransitiveDependenciesCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.updateTransitiveDependenciesCheckBox.Location = new System.Drawing.Point(13, 13);
            this.updateTransitiveDependenciesCheckBox.Name = "updateTransitiveDependenciesCheckBox";
            this.updateTransitiveDependenciesCheckBox.Size = new System.Drawing.Size(189, 17);
            this.updateTransitiveDependenciesCheckBox.TabIndex = 0;
            this.updateTransitiveDependenciesCheckBox.Text = "Update transitive dependencies";
            this.updateTransitiveDependenciesCheckBox.UseVisualStyleBackColor = true;
            // 
            // updateIncludedWorkflowsCheckBox
            // 
            this.updateIncludedWorkflowsCheckBox.AutoSize = true;
            this.updateIncludedWorkflowsCheckBox.Checked = true;
            this.updateIncludedWorkflowsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.updateIncludedWorkflowsCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.updateIncludedWorkflowsCheckBox.Location = new System.Drawing.Point(13, 60);
            this.updateIncludedWorkflowsCheckBox.Name = "updateIncludedWorkflowsCheckBox";
            this.updateIncludedWorkflowsCheckBox.Size = new System.Drawing.Size(171, 17);
            this.updateIncludedWorkflowsCheckBox.TabIndex = 1;
            this.updateIncludedWorkflowsCheckBox.Text = "Update Included Workflows";
            this.updateIncludedWorkflowsCheckBox.UseVisualStyleBackColor = true;
            // 
            // updateLinkedWorkflowsCheckBox
            // 
            this.updateLinkedWorkflowsCheckBox.AutoSize = true;
            this.updateLinkedWorkflowsCheckBox.Checked = true;
            this.updateLinkedWorkflowsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.updateLinkedWorkflowsCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.updateLinkedWorkflowsCheckBox.Location = new System.Drawing.Point(13, 83);
            this.updateLinkedWorkflowsCheckBox.Name = "updateLinkedWorkflowsCheckBox";
            this.updateLinkedWorkflowsCheckBox.Size = new System.Drawing.Size(160, 17);
            this.updateLinkedWorkflowsCheckBox.TabIndex = 2;
            this.updateLinkedWorkflowsCheckBox.Text = "Update Linked Workflows";
            this.updateLinkedWorkflowsCheckBox.UseVisualStyleBackColor = true;
            // 
            // updateSuitcaseItemsCheckBox
            // 
            this.updateSuitcaseItemsCheckBox.AutoSize = true;
            this.updateSuitcaseItemsCheckBox.Checked = true;
            this.updateSuitcaseItemsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.updateSuitcaseItemsCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.updateSuitcaseItemsCheckBox.Location = new System.Drawing.Point(13, 108);
            this.updateSuitcaseItemsCheckBox.Name = "updateSuitcaseItemsCheckBox";
            this.updateSuitcaseItemsCheckBox.Size = new System.Drawing.Size(139, 17);
            this.updateSuitcaseItemsCheckBox.TabIndex = 3;
            this.updateSuitcaseItemsCheckBox.Text = "Update Suitcase Items";
            this.updateSuitcaseItemsCheckBox.UseVisualStyleBackColor = true;
            // 
            // publishWorkflowsCheckBox
            // 
            this.publishWorkflowsCheckBox.AutoSize = true;
            this.publishWorkflowsCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.publishWorkflowsCheckBox.Location = new System.Drawing.Point(13, 131);
            this.publishWorkflowsCheckBox.Name = "publishWorkflowsCheckBox";
            this.publishWorkflowsCheckBox.Size = new System.Drawing.Size(123, 17);
            this.publishWorkflowsCheckBox.TabIndex = 4;
            this.publishWorkflowsCheckBox.Text = "Publish Workflows";
            this.publishWorkflowsCheckBox.UseVisualStyleBackColor = true;
            // 
            // commitTextBox
            // 
            this.commitTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.commitTextBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.commitTextBox.Location = new System.Drawing.Point(13, 173);
            this.commitTextBox.Multiline = true;
            this.commitTextBox.Name = "commitTextBox";
            this.commitTextBox.Size = new System.Drawing.Size(299, 61);
            this.commitTextBox.TabIndex = 5;
            this.commitTextBox.Text = "Auto updated version dependencies.";
            // 
            // commitCommentLabel
            // 
            this.commitCommentLabel.AutoSize = true;
            this.commitCommentLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.commitCommentLabel.Location = new System.Drawing.Point(12, 157);
            this.commitCommentLabel.Name = "commitCommentLabel";
            this.commitCommentLabel.Size = new System.Drawing.Size(94, 13);
            this.commitCommentLabel.TabIndex = 6;
            this.commitCommentLabel.Text = "Commit Message";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cancelButton.Location = new System.Drawing.Point(236, 240);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.okButton.Location = new System.Drawing.Point(155, 240);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoEllipsis = true;
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.label1.ForeColor = System.Drawing.Color.DimGray;
            this.label1.Location = new System.Drawing.Point(12, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(300, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Update workflows that, in turn, refer to those workflows";
            // 
            // VersionUpdateOptionsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(323, 275);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.commitCommentLabel);
            this.Controls.Add(this.commitTextBox);
            this.Controls.Add(this.publishWorkflowsCheckBox);
            this.Controls.Add(this.updateSuitcaseItemsCheckBox);
            this.Controls.Add(this.updateLinkedWorkflowsCheckBox);
            this.Controls.Add(this.updateIncludedWorkflowsCheckBox);
            this.Controls.Add(this.updateTransitiveDependenciesCheckBox);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VersionUpdateOptionsForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Version Update Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox updateTransitiveDependenciesCheckBox;
        private System.Windows.Forms.CheckBox updateIncludedWorkflowsCheckBox;
        private System.Windows.Forms.CheckBox updateLinkedWorkflowsCheckBox;
        private System.Windows.Forms.CheckBox updateSuitcaseItemsCheckBox;
        private System.Windows.Forms.CheckBox publishWorkflowsCheckBox;
        private System.Windows.Forms.TextBox commitTextBox;
        private System.Windows.Forms.Label commitCommentLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label label1;
    }
}
