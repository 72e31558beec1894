namespace ElbeRix.Flow.Designer.Forms
{
    partial class PackageLockForm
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
            this.infoLabel = new System.Windows.Forms.Label();
            this.keyLabel = new System.Windows.Forms.Label();
            this.keyTextBox = new System.Windows.Forms.TextBox();
            this.confirmKeyLabel = new System.Windows.Forms.Label();
            this.confirmKeyTextBox = new System.Windows.Forms.TextBox();
            this.masterKeyCheckBox = new System.Windows.Forms.CheckBox();
            this.errorLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.infoLabel.ForeColor = System.Drawing.Color.DimGray;
            this.infoLabel.Location = new System.Drawing.Point(12, 9);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(300, 42);
            this.infoLabel.TabIndex = 0;
            // 
            // keyLabel
            // 
            this.keyLabel.AutoSize = true;
            this.keyLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.keyLabel.Location = new System.Drawing.Point(12, 57);
            this.keyLabel.Name = "keyLabel";
            this.keyLabel.Size = new System.Drawing.Size(25, 13);
            this.keyLabel.TabIndex = 1;
            this.keyLabel.Text = "Key";
            // 
            // keyTextBox
            // 
            this.keyTextBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.keyTextBox.Location = new System.Drawing.Point(112, 54);
            this.keyTextBox.Name = "keyTextBox";
            this.keyTextBox.Size = new System.Drawing.Size(200, 22);
            this.keyTextBox.TabIndex = 2;
            this.keyTextBox.UseSystemPasswordChar = true;
            // 
            // confirmKeyLabel
            // 
            this.confirmKeyLabel.AutoSize = true;
            this.confirmKeyLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.confirmKeyLabel.Location = new System.Drawing.Point(12, 85);
            this.confirmKeyLabel.Name = "confirmKeyLabel";
            this.confirmKeyLabel.Size = new System.Drawing.Size(70, 13);
            this.confirmKeyLabel.TabIndex = 3;
            this.confirmKeyLabel.Text = "Confirm key";
            // 
            // confirmKeyTextBox
            // 
            this.confirmKeyTextBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.confirmKeyTextBox.Location = new System.Drawing.Point(112, 82);
            this.confirmKeyTextBox.Name = "confirmKeyTextBox";
            this.confirmKeyTextBox.Size = new System.Drawing.Size(200, 22);
            this.confirmKeyTextBox.TabIndex = 4;
            this.confirmKeyTextBox.UseSystemPasswordChar = true;
            // 
            // masterKeyCheckBox
            // 
            this.masterKeyCheckBox.AutoSize = true;
            this.masterKeyCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.masterKeyCheckBox.Location = new System.Drawing.Point(112, 84);
            this.masterKeyCheckBox.Name = "masterKeyCheckBox";
            this.masterKeyCheckBox.Size = new System.Drawing.Size(130, 17);
            this.masterKeyCheckBox.TabIndex = 5;
            this.masterKeyCheckBox.Text = "This is the master key";
            this.masterKeyCheckBox.UseVisualStyleBackColor = true;
            // 
            // errorLabel
            // 
            this.errorLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.errorLabel.ForeColor = System.Drawing.Color.Firebrick;
            this.errorLabel.Location = new System.Drawing.Point(12, 112);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new System.Drawing.Size(300, 30);
            this.errorLabel.TabIndex = 6;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.okButton.Location = new System.Drawing.Point(156, 150);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButtonOnClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cancelButton.Location = new System.Drawing.Point(237, 150);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // PackageLockForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(324, 185);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.keyLabel);
            this.Controls.Add(this.keyTextBox);
            this.Controls.Add(this.confirmKeyLabel);
            this.Controls.Add(this.confirmKeyTextBox);
            this.Controls.Add(this.masterKeyCheckBox);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PackageLockForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Package Lock";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.Label keyLabel;
        private System.Windows.Forms.TextBox keyTextBox;
        private System.Windows.Forms.Label confirmKeyLabel;
        private System.Windows.Forms.TextBox confirmKeyTextBox;
        private System.Windows.Forms.CheckBox masterKeyCheckBox;
        private System.Windows.Forms.Label errorLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
