namespace ElbeRix.Flow.Designer.Controls.ApplicationPackage
{
    partial class ApplicationPackageBannerControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationPackageBannerControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this.Package_copyright_Label = new System.Windows.Forms.Label();
            this.AppPackageDescription_Label = new System.Windows.Forms.Label();
            this.AppPackageName_Label = new System.Windows.Forms.Label();
            this.workflowIcon = new ElbeRix.Flow.Designer.Controls.WorkflowIconControl();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.workflowIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.Package_copyright_Label);
            this.panel1.Controls.Add(this.AppPackageDescription_Label);
            this.panel1.Controls.Add(this.AppPackageName_Label);
            this.panel1.Controls.Add(this.workflowIcon);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(618, 86);
            this.panel1.TabIndex = 0;
            // 
            // Package_copyright_Label
            // 
            this.Package_copyright_Label.AutoSize = true;
            this.Package_copyright_Label.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Package_copyright_Label.Location = new System.Drawing.Point(100, 56);
            this.Package_copyright_Label.Name = "Package_copyright_Label";
            this.Package_copyright_Label.Size = new System.Drawing.Size(105, 15);
            this.Package_copyright_Label.TabIndex = 3;
            this.Package_copyright_Label.Text = "Package copyright";
            // 
            // AppPackageDescription_Label
            // 
            this.AppPackageDescription_Label.AutoSize = true;
            this.AppPackageDescription_Label.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AppPackageDescription_Label.Location = new System.Drawing.Point(100, 36);
            this.AppPackageDescription_Label.Name = "AppPackageDescription_Label";
            this.AppPackageDescription_Label.Size = new System.Drawing.Size(113, 15);
            this.AppPackageDescription_Label.TabIndex = 2;
            this.AppPackageDescription_Label.Text = "Package description";
            // 
            // AppPackageName_Label
            // 
            this.AppPackageName_Label.AutoSize = true;
            this.AppPackageName_Label.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AppPackageName_Label.Location = new System.Drawing.Point(99, 9);
            this.AppPackageName_Label.Name = "AppPackageName_Label";
            this.AppPackageName_Label.Size = new System.Drawing.Size(109, 21);
            this.AppPackageName_Label.TabIndex = 1;
            this.AppPackageName_Label.Text = "Package name";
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
            this.workflowIcon.TabIndex = 0;
            this.workflowIcon.TabStop = false;
            // 
            // ApplicationPackageBannerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "ApplicationPackageBannerControl";
            this.Size = new System.Drawing.Size(618, 86);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.workflowIcon)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private Controls.WorkflowIconControl workflowIcon;
        private System.Windows.Forms.Label AppPackageName_Label;
        private System.Windows.Forms.Label AppPackageDescription_Label;
        private System.Windows.Forms.Label Package_copyright_Label;
    }
}
