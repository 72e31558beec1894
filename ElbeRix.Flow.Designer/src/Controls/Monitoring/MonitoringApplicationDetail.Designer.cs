namespace ElbeRix.Flow.Designer.Controls.Monitoring
{
    partial class MonitoringApplicationDetail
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitoringApplicationDetail));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.bannerPanel = new System.Windows.Forms.Panel();
            this.refreshButton = new System.Windows.Forms.Button();
            this.openWorkflowButton = new System.Windows.Forms.Button();
            this.splitButton = new wyDay.Controls.SplitButton();
            this.workflowIcon = new System.Windows.Forms.PictureBox();
            this.title = new System.Windows.Forms.Label();
            this.loadingGif = new System.Windows.Forms.PictureBox();
            this.pagingControl = new ElbeRix.Controls.Paging.PagingControl3();
            this.bottomLine = new ElbeRix.Controls.SolidLineControl();
            this.filterTextBox = new ElbeRix.Controls.TextBoxControls.CueTextBox();
            this.applicationDetailDataGrid = new System.Windows.Forms.DataGridView();
            this.flowHelpProvider1 = new ElbeRix.Flow.Designer.FlowHelpProvider();
            this.bannerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.workflowIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.loadingGif)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.applicationDetailDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // bannerPanel
            // 
            this.bannerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bannerPanel.BackColor = System.Drawing.Color.Transparent;
            this.bannerPanel.Controls.Add(this.refreshButton);
            this.bannerPanel.Controls.Add(this.openWorkflowButton);
            this.bannerPanel.Controls.Add(this.splitButton);
            this.bannerPanel.Controls.Add(this.workflowIcon);
            this.bannerPanel.Controls.Add(this.title);
            this.bannerPanel.Location = new System.Drawing.Point(14, 19);
            this.bannerPanel.Margin = new System.Windows.Forms.Padding(0);
            this.bannerPanel.Name = "bannerPanel";
            this.bannerPanel.Size = new System.Drawing.Size(967, 102);
            this.bannerPanel.TabIndex = 0;
            // 
            // refreshButton
            // 
            this.refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.refreshButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.refreshButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.refreshButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.refreshButton.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.refreshButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshButton.Image")));
            this.refreshButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.refreshButton.Location = new System.Drawing.Point(662, 32);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(127, 35);
            this.refreshButton.TabIndex = 8;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            // 
            // openWorkflowButton
            // 
            this.openWorkflowButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.openWorkflowButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.openWorkflowButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.openWorkflowButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.openWorkflowButton.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.openWorkflowButton.Location = new System.Drawing.Point(805, 32);
            this.openWorkflowButton.Name = "openWorkflowButton";
            this.openWorkflowButton.Size = new System.Drawing.Size(139, 35);
            this.openWorkflowButton.TabIndex = 7;
            this.openWorkflowButton.Text = "Open Workflow";
            this.openWorkflowButton.UseVisualStyleBackColor = true;
            this.openWorkflowButton.Click += new System.EventHandler(this.openWorkflowButton_Click);
            // 
            // splitButton
            // 
            this.splitButton.AutoSize = true;
            this.splitButton.FlatAppearance.BorderSize = 0;
            this.splitButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.splitButton.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.splitButton.Location = new System.Drawing.Point(308, 32);
            this.splitButton.Name = "splitButton";
            this.splitButton.Size = new System.Drawing.Size(186, 37);
            this.splitButton.TabIndex = 6;
            this.splitButton.Text = "Choose application";
            this.splitButton.UseVisualStyleBackColor = true;
            // 
            // workflowIcon
            // 
            this.workflowIcon.Location = new System.Drawing.Point(14, 12);
            this.workflowIcon.Name = "workflowIcon";
            this.workflowIcon.Size = new System.Drawing.Size(79, 79);
            this.workflowIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.workflowIcon.TabIndex = 0;
            this.workflowIcon.TabStop = false;
            // 
            // title
            // 
            this.title.AutoSize = true;
            this.title.Font = new System.Drawing.Font("Segoe UI Semibold", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new System.Drawing.Point(110, 32);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(182, 37);
            this.title.TabIndex = 1;
            this.title.Text = "workflowTitle";
            // 
            // loadingGif
            // 
            this.loadingGif.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.loadingGif.Image = ((System.Drawing.Image)(resources.GetObject("loadingGif.Image")));
            this.loadingGif.Location = new System.Drawing.Point(411, 218);
            this.loadingGif.Name = "loadingGif";
            this.loadingGif.Size = new System.Drawing.Size(191, 52);
            this.loadingGif.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.loadingGif.TabIndex = 9;
            this.loadingGif.TabStop = false;
            // 
            // pagingControl
            // 
            this.pagingControl.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.pagingControl.Location = new System.Drawing.Point(411, 575);
            this.pagingControl.Name = "pagingControl";
            this.pagingControl.Size = new System.Drawing.Size(191, 35);
            this.pagingControl.TabIndex = 11;
            // 
            // bottomLine
            // 
            this.bottomLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomLine.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.bottomLine.Location = new System.Drawing.Point(14, 568);
            this.bottomLine.Name = "bottomLine";
            this.bottomLine.Size = new System.Drawing.Size(967, 4);
            this.bottomLine.TabIndex = 10;
            this.bottomLine.Text = "solidLineControl1";
            // 
            // filterTextBox
            // 
            this.filterTextBox.Cue = null;
            this.filterTextBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Italic);
            this.filterTextBox.Location = new System.Drawing.Point(14, 137);
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.Size = new System.Drawing.Size(376, 22);
            this.filterTextBox.TabIndex = 5;
            // 
            // applicationDetailDataGrid
            // 
            this.applicationDetailDataGrid.AllowUserToAddRows = false;
            this.applicationDetailDataGrid.AllowUserToDeleteRows = false;
            this.applicationDetailDataGrid.AllowUserToOrderColumns = true;
            this.applicationDetailDataGrid.AllowUserToResizeRows = false;
            this.applicationDetailDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.applicationDetailDataGrid.BackgroundColor = System.Drawing.Color.White;
            this.applicationDetailDataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.applicationDetailDataGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.applicationDetailDataGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.applicationDetailDataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.applicationDetailDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.applicationDetailDataGrid.DefaultCellStyle = dataGridViewCellStyle2;
            this.applicationDetailDataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.applicationDetailDataGrid.Location = new System.Drawing.Point(14, 165);
            this.applicationDetailDataGrid.MultiSelect = false;
            this.applicationDetailDataGrid.Name = "applicationDetailDataGrid";
            this.applicationDetailDataGrid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.applicationDetailDataGrid.RowHeadersVisible = false;
            this.applicationDetailDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.applicationDetailDataGrid.Size = new System.Drawing.Size(967, 392);
            this.applicationDetailDataGrid.TabIndex = 4;
            this.applicationDetailDataGrid.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseClick);
            this.applicationDetailDataGrid.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellMouseEnter);
            this.applicationDetailDataGrid.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellMouseLeave);
            this.applicationDetailDataGrid.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.applicationDetailDataGrid_ColumnDisplayIndexChanged);
            // 
            // MonitoringApplicationDetail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.loadingGif);
            this.Controls.Add(this.pagingControl);
            this.Controls.Add(this.bottomLine);
            this.Controls.Add(this.applicationDetailDataGrid);
            this.Controls.Add(this.filterTextBox);
            this.Controls.Add(this.bannerPanel);
            this.Name = "MonitoringApplicationDetail";
            this.Size = new System.Drawing.Size(1001, 613);
            this.bannerPanel.ResumeLayout(false);
            this.bannerPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.workflowIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.loadingGif)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.applicationDetailDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel bannerPanel;
        private System.Windows.Forms.PictureBox workflowIcon;
        private System.Windows.Forms.Label title;
        private ElbeRix.Controls.TextBoxControls.CueTextBox filterTextBox;
        private System.Windows.Forms.PictureBox loadingGif;
        private wyDay.Controls.SplitButton splitButton;
        private System.Windows.Forms.Button openWorkflowButton;
        private System.Windows.Forms.Button refreshButton;
        private ElbeRix.Controls.SolidLineControl bottomLine;
        private ElbeRix.Flow.Designer.FlowHelpProvider flowHelpProvider1;
        private ElbeRix.Controls.Paging.PagingControl3 pagingControl;
        private System.Windows.Forms.DataGridView applicationDetailDataGrid;
    }
}
