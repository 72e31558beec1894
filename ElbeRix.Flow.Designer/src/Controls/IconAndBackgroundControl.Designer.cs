namespace ElbeRix.Flow.Designer.Controls
{
    partial class IconAndBackgroundControl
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
            this.colorPalette = new ElbeRix.Controls.ColorPallete.ColorPalette();
            this.iconPicker = new ElbeRix.Flow.Designer.IconPicker.IconPickerSelector();
            this.SuspendLayout();
            // 
            // colorPalette
            // 
            this.colorPalette.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.colorPalette.BackColor = System.Drawing.Color.White;
            this.colorPalette.Location = new System.Drawing.Point(6, 77);
            this.colorPalette.MaxBoxesPerLine = 20;
            this.colorPalette.Name = "colorPalette";
            this.colorPalette.Size = new System.Drawing.Size(352, 20);
            this.colorPalette.TabIndex = 19;
            // 
            // iconPicker
            // 
            this.iconPicker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.iconPicker.BackColor = System.Drawing.Color.White;
            this.iconPicker.Location = new System.Drawing.Point(6, 6);
            this.iconPicker.Name = "iconPicker";
            this.iconPicker.Size = new System.Drawing.Size(355, 64);
            this.iconPicker.TabIndex = 20;
            // 
            // IconAndBackgroundControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.iconPicker);
            this.Controls.Add(this.colorPalette);
            this.Name = "IconAndBackgroundControl";
            this.Size = new System.Drawing.Size(361, 108);
            this.ResumeLayout(false);

        }

        #endregion

        private ElbeRix.Controls.ColorPallete.ColorPalette colorPalette;
        private IconPicker.IconPickerSelector iconPicker;
    }
}
