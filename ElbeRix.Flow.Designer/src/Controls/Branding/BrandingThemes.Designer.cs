namespace ElbeRix.Flow.Designer.Controls.Branding
{
    partial class BrandingThemes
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
            this.themeLabel = new System.Windows.Forms.Label();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.deleteButton = new System.Windows.Forms.Button();
            this.addBbutton = new System.Windows.Forms.Button();
            this.activateButton = new System.Windows.Forms.Button();
            this.themesGridView = new ElbeRix.Flow.Designer.Controls.Branding.ThemesGridView();
            ((System.ComponentModel.ISupportInitialize)(this.themesGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // themeLabel
            // 
            this.themeLabel.AutoSize = true;
            this.themeLabel.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.themeLabel.Location = new System.Drawing.Point(0, 10);
            this.themeLabel.Name = "themeLabel";
            this.themeLabel.Size = new System.Drawing.Size(54, 20);
            this.themeLabel.TabIndex = 6;
            this.themeLabel.Text = "Theme";
            // 
            // separatorLabel
            // 
            this.separatorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel.Location = new System.Drawing.Point(4, 36);
            this.separatorLabel.Name = "separatorLabel";
            this.separatorLabel.Size = new System.Drawing.Size(552, 2);
            this.separatorLabel.TabIndex = 18;
            // 
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.deleteButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deleteButton.Location = new System.Drawing.Point(481, 10);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.TabIndex = 19;
            this.deleteButton.Text = "Delete";
            this.deleteButton.UseVisualStyleBackColor = true;
            // 
            // addBbutton
            // 
            this.addBbutton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.addBbutton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.addBbutton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addBbutton.Location = new System.Drawing.Point(400, 10);
            this.addBbutton.Name = "addBbutton";
            this.addBbutton.Size = new System.Drawing.Size(75, 23);
            this.addBbutton.TabIndex = 20;
            this.addBbutton.Text = "Add";
            this.addBbutton.UseVisualStyleBackColor = true;
            this.addBbutton.Click += new System.EventHandler(this.addBbutton_Click);
            // 
            // activateButton
            // 
            this.activateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.activateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.activateButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.activateButton.Location = new System.Drawing.Point(319, 10);
            this.activateButton.Name = "activateButton";
            this.activateButton.Size = new System.Drawing.Size(75, 23);
            this.activateButton.TabIndex = 21;
            this.activateButton.Text = "Activate";
            this.activateButton.UseVisualStyleBackColor = true;
            // 
            // themesGridView
            // 
            this.themesGridView.AllowUserToAddRows = false;
            this.themesGridView.AllowUserToDeleteRows = false;
            this.themesGridView.AllowUserToResizeRows = false;
            this.themesGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.themesGridView.BackgroundColor = System.Drawing.Color.White;
            this.themesGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.themesGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.themesGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.themesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.themesGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.themesGridView.Location = new System.Drawing.Point(4, 41);
            this.themesGridView.MultiSelect = false;
            this.themesGridView.Name = "themesGridView";
            this.themesGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.themesGridView.RowHeadersVisible = false;
            this.themesGridView.RowTemplate.Height = 18;
            this.themesGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.themesGridView.Size = new System.Drawing.Size(552, 170);
            this.themesGridView.TabIndex = 22;
            // 
            // BrandingThemes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.themesGridView);
            this.Controls.Add(this.activateButton);
            this.Controls.Add(this.addBbutton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.separatorLabel);
            this.Controls.Add(this.themeLabel);
            this.Name = "BrandingThemes";
            this.Size = new System.Drawing.Size(600, 214);
            ((System.ComponentModel.ISupportInitialize)(this.themesGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label themeLabel;
        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button addBbutton;
        private System.Windows.Forms.Button activateButton;
        private ThemesGridView themesGridView;
    }
}
