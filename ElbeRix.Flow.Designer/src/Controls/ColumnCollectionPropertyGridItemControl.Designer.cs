namespace ElbeRix.Flow.Designer.Controls
{
    partial class ColumnCollectionPropertyGridItemControl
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
            this.editButton = new ElbeRix.Controls.TextOnlyButton();
            this.listPanel = new ElbeRix.Flow.Designer.Controls.ColumnListPanel();
            this.SuspendLayout();
            // 
            // editButton
            // 
            this.editButton.ActiveForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
            this.editButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.editButton.DisabledForeColor = System.Drawing.Color.LightGray;
            this.editButton.DrawLines = false;
            this.editButton.Font = new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.editButton.ForeColor = System.Drawing.Color.Gray;
            this.editButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.editButton.Location = new System.Drawing.Point(331, 1);
            this.editButton.Name = "editButton";
            this.editButton.SelectedTab = false;
            this.editButton.Size = new System.Drawing.Size(40, 23);
            this.editButton.TabIndex = 2;
            this.editButton.Text = "EDIT";
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // listPanel
            // 
            this.listPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listPanel.ColumnNames = new string[0];
            this.listPanel.EmptyText = null;
            this.listPanel.Location = new System.Drawing.Point(3, 3);
            this.listPanel.Name = "listPanel";
            this.listPanel.Size = new System.Drawing.Size(322, 17);
            this.listPanel.TabIndex = 3;
            // 
            // ColumnCollectionPropertyGridItemControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.listPanel);
            this.Controls.Add(this.editButton);
            this.Name = "ColumnCollectionPropertyGridItemControl";
            this.Size = new System.Drawing.Size(374, 23);
            this.ResumeLayout(false);

        }

        #endregion

        private ElbeRix.Controls.TextOnlyButton editButton;
        private ColumnListPanel listPanel;
    }
}
