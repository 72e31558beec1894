namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    partial class MonitoringTaskListControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitoringTaskListControl));
            this.label2 = new System.Windows.Forms.Label();
            this.withArchiveCheckBox = new System.Windows.Forms.CheckBox();
            this.searchBox = new ElbeRix.Controls.TextBoxControls.CueTextBox();
            this.refreshButton = new System.Windows.Forms.Button();
            this.pager = new ElbeRix.Controls.Paging.PagingControl3();
            this.bottomLine = new ElbeRix.Controls.SolidLineControl();
            this.finishedCheckBox = new System.Windows.Forms.CheckBox();
            this.monitoringGridView = new TreeGrid.MonitoringGridView();
            ((System.ComponentModel.ISupportInitialize)(this.monitoringGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label2.Location = new System.Drawing.Point(27, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(150, 30);
            this.label2.TabIndex = 8;
            this.label2.Text = "Tasks overview";
            // 
            // withArchiveCheckBox
            // 
            this.withArchiveCheckBox.AutoSize = true;
            this.withArchiveCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.withArchiveCheckBox.Location = new System.Drawing.Point(378, 67);
            this.withArchiveCheckBox.Name = "withArchiveCheckBox";
            this.withArchiveCheckBox.Size = new System.Drawing.Size(104, 17);
            this.withArchiveCheckBox.TabIndex = 14;
            this.withArchiveCheckBox.Text = "Include Archive";
            this.withArchiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // searchBox
            // 
            this.searchBox.Cue = null;
            this.searchBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Italic);
            this.searchBox.Location = new System.Drawing.Point(32, 65);
            this.searchBox.Name = "searchBox";
            this.searchBox.Size = new System.Drawing.Size(340, 22);
            this.searchBox.TabIndex = 9;
            // 
            // refreshButton
            // 
            this.refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.refreshButton.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.refreshButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.refreshButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.refreshButton.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.refreshButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshButton.Image")));
            this.refreshButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.refreshButton.Location = new System.Drawing.Point(626, 21);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(139, 35);
            this.refreshButton.TabIndex = 15;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            // 
            // pager
            // 
            this.pager.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
            this.pager.Location = new System.Drawing.Point(303, 321);
            this.pager.Name = "pager";
            this.pager.Size = new System.Drawing.Size(191, 35);
            this.pager.TabIndex = 16;
            // 
            // bottomLine
            // 
            this.bottomLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomLine.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.bottomLine.Location = new System.Drawing.Point(32, 311);
            this.bottomLine.Name = "bottomLine";
            this.bottomLine.Size = new System.Drawing.Size(733, 10);
            this.bottomLine.TabIndex = 17;
            this.bottomLine.Text = "bottomLine";
            // 
            // finishedCheckBox
            // 
            this.finishedCheckBox.AutoSize = true;
            this.finishedCheckBox.Location = new System.Drawing.Point(481, 67);
            this.finishedCheckBox.Name = "finishedCheckBox";
            this.finishedCheckBox.Size = new System.Drawing.Size(103, 17);
            this.finishedCheckBox.TabIndex = 19;
            this.finishedCheckBox.Text = "Include Finished";
            this.finishedCheckBox.UseVisualStyleBackColor = true;
            // 
            // monitoringGridView
            // 
            this.monitoringGridView.AllowUserToAddRows = false;
            this.monitoringGridView.AllowUserToDeleteRows = false;
            this.monitoringGridView.AllowUserToOrderColumns = true;
            this.monitoringGridView.AllowUserToResizeRows = false;
            this.monitoringGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.monitoringGridView.BackgroundColor = System.Drawing.Color.White;
            this.monitoringGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.monitoringGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.monitoringGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.monitoringGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.monitoringGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.monitoringGridView.Location = new System.Drawing.Point(32, 97);
            this.monitoringGridView.MultiSelect = false;
            this.monitoringGridView.Name = "monitoringGridView";
            this.monitoringGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.monitoringGridView.RowHeadersVisible = false;
            this.monitoringGridView.RowTemplate.Height = 18;
            this.monitoringGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.monitoringGridView.Size = new System.Drawing.Size(733, 202);
            this.monitoringGridView.TabIndex = 20;
            // 
            // MonitoringTaskListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.monitoringGridView);
            this.Controls.Add(this.finishedCheckBox);
            this.Controls.Add(this.bottomLine);
            this.Controls.Add(this.pager);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.withArchiveCheckBox);
            this.Controls.Add(this.searchBox);
            this.Controls.Add(this.label2);
            this.Name = "MonitoringTaskListControl";
            this.Size = new System.Drawing.Size(781, 359);
            ((System.ComponentModel.ISupportInitialize)(this.monitoringGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ElbeRix.Controls.TextBoxControls.CueTextBox searchBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox withArchiveCheckBox;
        private System.Windows.Forms.Button refreshButton;
        private ElbeRix.Controls.Paging.PagingControl3 pager;
        private ElbeRix.Controls.SolidLineControl bottomLine;
        private System.Windows.Forms.CheckBox finishedCheckBox;
        private TreeGrid.MonitoringGridView monitoringGridView;
    }
}
