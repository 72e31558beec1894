namespace ElbeRix.Flow.Designer.Controls
{
    partial class SubTaskVersionPickerControl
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

        private void InitializeComponent()
        {
            this.pickButton = new ElbeRix.Controls.TextOnlyButton();
            this.displayNameLabel = new System.Windows.Forms.Label();
            this.textOnlyButton1 = new ElbeRix.Controls.TextOnlyButton();
            this.btnNew = new ElbeRix.Controls.TextOnlyButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.openFlowButton = new ElbeRix.Controls.TextOnlyButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pickButton
            // 
            this.pickButton.ActiveForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.pickButton.BackColor = System.Drawing.Color.White;
            this.pickButton.DisabledForeColor = System.Drawing.Color.LightGray;
            this.pickButton.Font = new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pickButton.ForeColor = System.Drawing.Color.Gray;
            this.pickButton.HoverForeColor = System.Drawing.Color.FromArgb(0, 192, 192);
            this.pickButton.Location = new System.Drawing.Point(175, 3);
            this.pickButton.Name = "pickButton";
            this.pickButton.Size = new System.Drawing.Size(40, 21);
            this.pickButton.TabIndex = 2;
            this.pickButton.Text = "PICK";
            this.pickButton.Click += new System.EventHandler(this.pickButton_Click);
            // 
            // displayNameLabel
            // 
            this.displayNameLabel.AutoEllipsis = true;
            this.displayNameLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.displayNameLabel.Location = new System.Drawing.Point(3, 6);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new System.Drawing.Size(166, 21);
            this.displayNameLabel.TabIndex = 1;
            this.displayNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textOnlyButton1
            // 
            this.textOnlyButton1.ActiveForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.textOnlyButton1.BackColor = System.Drawing.Color.White;
            this.textOnlyButton1.DisabledForeColor = System.Drawing.Color.LightGray;
            this.textOnlyButton1.Font = new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textOnlyButton1.ForeColor = System.Drawing.Color.Gray;
            this.textOnlyButton1.HoverForeColor = System.Drawing.Color.FromArgb(0, 192, 192);
            this.textOnlyButton1.Location = new System.Drawing.Point(313, 3);
            this.textOnlyButton1.Name = "textOnlyButton1";
            this.textOnlyButton1.Size = new System.Drawing.Size(40, 21);
            this.textOnlyButton1.TabIndex = 3;
            this.textOnlyButton1.Text = "CLEAR";
            this.textOnlyButton1.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // btnNew
            // 
            this.btnNew.ActiveForeColor = System.Drawing.Color.Black;
            this.btnNew.BackColor = System.Drawing.Color.White;
            this.btnNew.DisabledForeColor = System.Drawing.Color.LightGray;
            this.btnNew.Font = new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNew.ForeColor = System.Drawing.Color.Gray;
            this.btnNew.HoverForeColor = System.Drawing.Color.FromArgb(0, 192, 192);
            this.btnNew.Location = new System.Drawing.Point(221, 3);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(40, 21);
            this.btnNew.TabIndex = 4;
            this.btnNew.Text = "NEW";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.displayNameLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pickButton, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnNew, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.textOnlyButton1, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.openFlowButton, 3, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(356, 27);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // openFlowButton
            // 
            this.openFlowButton.ActiveForeColor = System.Drawing.Color.Black;
            this.openFlowButton.BackColor = System.Drawing.Color.White;
            this.openFlowButton.DisabledForeColor = System.Drawing.Color.LightGray;
            this.openFlowButton.Font = new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.openFlowButton.ForeColor = System.Drawing.Color.Gray;
            this.openFlowButton.HoverForeColor = System.Drawing.Color.FromArgb(0, 192, 192);
            this.openFlowButton.Location = new System.Drawing.Point(267, 3);
            this.openFlowButton.Name = "openFlowButton";
            this.openFlowButton.Size = new System.Drawing.Size(40, 21);
            this.openFlowButton.TabIndex = 5;
            this.openFlowButton.Text = "OPEN";
            this.openFlowButton.Visible = false;
            this.openFlowButton.Click += new System.EventHandler(this.openFlowButton_Click);
            // 
            // SubTaskVersionPickerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SubTaskVersionPickerControl";
            this.Size = new System.Drawing.Size(356, 27);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private ElbeRix.Controls.TextOnlyButton pickButton;
        private System.Windows.Forms.Label displayNameLabel;
        private ElbeRix.Controls.TextOnlyButton textOnlyButton1;
        private ElbeRix.Controls.TextOnlyButton btnNew;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private ElbeRix.Controls.TextOnlyButton openFlowButton;
    }
}
