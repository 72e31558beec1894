namespace ElbeRix.Flow.Designer.Forms.ApplicationPackage
{
    partial class AddOrEditPropertyForm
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
            this.packageCustomProperty = new ElbeRix.Flow.Designer.Controls.ApplicationPackage.PackageCustomProperty();
            this.SuspendLayout();
            // 
            // packageCustomProperty
            // 
            this.packageCustomProperty.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.packageCustomProperty.Location = new System.Drawing.Point(12, 12);
            this.packageCustomProperty.Name = "packageCustomProperty";
            this.packageCustomProperty.Size = new System.Drawing.Size(393, 473);
            this.packageCustomProperty.TabIndex = 0;
            // 
            // AddOrEditPropertyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(417, 497);
            this.Controls.Add(this.packageCustomProperty);
            this.Name = "AddOrEditPropertyForm";
            this.Text = "AddPropertiesForm";
            this.ResumeLayout(false);

        }

        #endregion

        private ElbeRix.Flow.Designer.Controls.ApplicationPackage.PackageCustomProperty packageCustomProperty;
    }
}
