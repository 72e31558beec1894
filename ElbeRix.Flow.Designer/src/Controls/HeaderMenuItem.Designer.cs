namespace ElbeRix.Flow.Designer.Controls
{
    partial class HeaderMenuItem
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
            this.picIcon = new System.Windows.Forms.PictureBox();
            this.lblText = new System.Windows.Forms.Label();
            this.warningIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // picIcon
            // 
            this.picIcon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.picIcon.Location = new System.Drawing.Point(0, 0);
            this.picIcon.Name = "picIcon";
            this.picIcon.Size = new System.Drawing.Size(25, 38);
            this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picIcon.TabIndex = 0;
            this.picIcon.TabStop = false;
            // 
            // lblText
            // 
            this.lblText.AutoSize = true;
            this.lblText.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.lblText.Location = new System.Drawing.Point(24, 9);
            this.lblText.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(52, 21);
            this.lblText.TabIndex = 1;
            this.lblText.Text = "label1";
            // 
            // warningIcon
            // 
            this.warningIcon.Image = global::ElbeRix.Flow.Designer.Properties.Resources.warning;
            this.warningIcon.InitialImage = null;
            this.warningIcon.Location = new System.Drawing.Point(122, 2);
            this.warningIcon.Name = "pictureBox1";
            this.warningIcon.Size = new System.Drawing.Size(25, 38);
            this.warningIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.warningIcon.TabIndex = 2;
            this.warningIcon.TabStop = false;
            this.warningIcon.Visible = false;
            // 
            // HeaderMenuItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.warningIcon);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.picIcon);
            this.Name = "HeaderMenuItem";
            this.Size = new System.Drawing.Size(150, 38);
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox picIcon;
        private System.Windows.Forms.Label lblText;
        private System.Windows.Forms.PictureBox warningIcon;
    }
}
