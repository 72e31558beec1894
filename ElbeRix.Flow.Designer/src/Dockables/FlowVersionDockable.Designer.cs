namespace ElbeRix.Flow.Designer.Dockables
{
    partial class FlowVersionDockable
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
            this.flowHelpProvider1 = new ElbeRix.Flow.Designer.FlowHelpProvider();
            this.versionPickerControl = new ElbeRix.Flow.Designer.Controls.VersionPickerControl();
            this.SuspendLayout();
            // 
            // versionPickerControl
            // 
            this.versionPickerControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.versionPickerControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.versionPickerControl.Cursor = System.Windows.Forms.Cursors.Default;
            this.versionPickerControl.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.versionPickerControl.Location = new System.Drawing.Point(0, 0);
            this.versionPickerControl.Name = "versionPickerControl";
            this.versionPickerControl.Size = new System.Drawing.Size(216, 277);
            this.versionPickerControl.TabIndex = 0;
            this.versionPickerControl.Text = "versionPickerControl";
            // 
            // FlowVersionDockable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(216, 277);
            this.Controls.Add(this.versionPickerControl);
            this.flowHelpProvider1.SetHelpKeyword(this, "flow-studio/applications/version-panel");
            this.flowHelpProvider1.SetShowHelp(this, true);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FlowVersionDockable";
            this.ShowInTaskbar = false;
            this.Text = "Version History";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Controls.VersionPickerControl versionPickerControl;
        private ElbeRix.Flow.Designer.FlowHelpProvider flowHelpProvider1;
    }
}
