using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms.ApplicationPackage
{
    public class OverwriteApplicationPackageForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        private Panel panel1;

        internal Label CreateOrOverwriteNewPackageLabel;
        internal Button CreateNewPackageBtn;
        private Button OverwriteExistingPackageBtn;

        internal Label AppPackageExistsLabel;
        private Button button1;

        public OverwriteApplicationPackageForm()
        {
            this.InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.CreateOrOverwriteNewPackageLabel = new System.Windows.Forms.Label();
            this.CreateNewPackageBtn = new System.Windows.Forms.Button();
            this.OverwriteExistingPackageBtn = new System.Windows.Forms.Button();
            this.AppPackageExistsLabel = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.CreateOrOverwriteNewPackageLabel);
            this.panel1.Controls.Add(this.CreateNewPackageBtn);
            this.panel1.Controls.Add(this.OverwriteExistingPackageBtn);
            this.panel1.Controls.Add(this.AppPackageExistsLabel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(5, 5, 5, 15);
            this.panel1.Size = new System.Drawing.Size(486, 102);
            this.panel1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(349, 64);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // CreateOrOverwriteNewPackageLabel
            // 
            this.CreateOrOverwriteNewPackageLabel.AutoSize = true;
            this.CreateOrOverwriteNewPackageLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.CreateOrOverwriteNewPackageLabel.Font = new System.Drawing.Font("Segoe UI", 8F);
            this.CreateOrOverwriteNewPackageLabel.Location = new System.Drawing.Point(5, 32);
            this.CreateOrOverwriteNewPackageLabel.Name = "CreateOrOverwriteNewPackageLabel";
            this.CreateOrOverwriteNewPackageLabel.Padding = new System.Windows.Forms.Padding(5);
            this.CreateOrOverwriteNewPackageLabel.Size = new System.Drawing.Size(475, 23);
            this.CreateOrOverwriteNewPackageLabel.TabIndex = 4;
            this.CreateOrOverwriteNewPackageLabel.Text = "Do you want to replace the existing package or create a new package with a differe" +
    "nt id?";
            this.CreateOrOverwriteNewPackageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CreateNewPackageBtn
            // 
            this.CreateNewPackageBtn.AutoSize = true;
            this.CreateNewPackageBtn.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.CreateNewPackageBtn.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CreateNewPackageBtn.Location = new System.Drawing.Point(200, 64);
            this.CreateNewPackageBtn.Name = "CreateNewPackageBtn";
            this.CreateNewPackageBtn.Size = new System.Drawing.Size(136, 23);
            this.CreateNewPackageBtn.TabIndex = 3;
            this.CreateNewPackageBtn.Text = "Create new package";
            this.CreateNewPackageBtn.UseVisualStyleBackColor = true;
            // 
            // OverwriteExistingPackageBtn
            // 
            this.OverwriteExistingPackageBtn.AutoSize = true;
            this.OverwriteExistingPackageBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OverwriteExistingPackageBtn.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OverwriteExistingPackageBtn.Location = new System.Drawing.Point(58, 64);
            this.OverwriteExistingPackageBtn.Name = "OverwriteExistingPackageBtn";
            this.OverwriteExistingPackageBtn.Size = new System.Drawing.Size(128, 23);
            this.OverwriteExistingPackageBtn.TabIndex = 2;
            this.OverwriteExistingPackageBtn.Text = "Replace package";
            this.OverwriteExistingPackageBtn.UseVisualStyleBackColor = true;
            // 
            // AppPackageExistsLabel
            // 
            this.AppPackageExistsLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.AppPackageExistsLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AppPackageExistsLabel.Location = new System.Drawing.Point(5, 5);
            this.AppPackageExistsLabel.Name = "AppPackageExistsLabel";
            this.AppPackageExistsLabel.Padding = new System.Windows.Forms.Padding(50, 5, 5, 5);
            this.AppPackageExistsLabel.Size = new System.Drawing.Size(476, 27);
            this.AppPackageExistsLabel.TabIndex = 1;
            this.AppPackageExistsLabel.Text = "Application package id {the id} already exists. ";
            this.AppPackageExistsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OverwriteApplicationPackageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(486, 102);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "OverwriteApplicationPackageForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Application package already imported";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
