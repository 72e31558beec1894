namespace ElbeRix.Flow.Designer.IconPicker
{
    partial class IconGroupControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.categoryLabel = new System.Windows.Forms.Label();
            this.iconsLayout = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // categoryLabel
            // 
            this.categoryLabel.AutoSize = true;
            this.categoryLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.categoryLabel.Location = new System.Drawing.Point(8, 6);
            this.categoryLabel.Name = "categoryLabel";
            this.categoryLabel.Size = new System.Drawing.Size(91, 25);
            this.categoryLabel.TabIndex = 0;
            this.categoryLabel.Text = "Category";
            // 
            // iconsLayout
            // 
            this.iconsLayout.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.iconsLayout.AutoSize = true;
            this.iconsLayout.BackColor = System.Drawing.Color.White;
            this.iconsLayout.Location = new System.Drawing.Point(13, 37);
            this.iconsLayout.Name = "iconsLayout";
            this.iconsLayout.Size = new System.Drawing.Size(595, 43);
            this.iconsLayout.TabIndex = 1;
            // 
            // IconGroupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.iconsLayout);
            this.Controls.Add(this.categoryLabel);
            this.Name = "IconGroupControl";
            this.Size = new System.Drawing.Size(620, 81);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label categoryLabel;
        private System.Windows.Forms.FlowLayoutPanel iconsLayout;
    }
}
