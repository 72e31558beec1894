namespace ElbeRix.Flow.Designer.Controls.Monitoring.HelpRequests
{
    partial class MonitoringHelpRequestDetailsControl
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
            this.noItemSelectedLabel = new System.Windows.Forms.Label();
            this.detailsLabel = new System.Windows.Forms.Label();
            this.helpRequestInProgressButton = new ElbeRix.Controls.Designable.DesignableButton();
            this.helpRequestCancelButton = new ElbeRix.Controls.Designable.DesignableButton();
            this.helpRequestPropertyGrid = new ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid();
            this.helpRequestEditVariablesButton = new ElbeRix.Controls.Designable.DesignableButton();
            this.helpRequestResolveButton = new ElbeRix.Controls.Designable.DesignableButton();
            this.helpRequestRetryButton = new ElbeRix.Controls.Designable.DesignableButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // noItemSelectedLabel
            // 
            this.noItemSelectedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.noItemSelectedLabel.AutoSize = true;
            this.noItemSelectedLabel.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.noItemSelectedLabel.Location = new System.Drawing.Point(3, 11);
            this.noItemSelectedLabel.Name = "noItemSelectedLabel";
            this.noItemSelectedLabel.Size = new System.Drawing.Size(131, 21);
            this.noItemSelectedLabel.TabIndex = 0;
            this.noItemSelectedLabel.Text = "No item selected!";
            // 
            // detailsLabel
            // 
            this.detailsLabel.AutoSize = true;
            this.detailsLabel.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.detailsLabel.Location = new System.Drawing.Point(12, 17);
            this.detailsLabel.Name = "detailsLabel";
            this.detailsLabel.Size = new System.Drawing.Size(69, 25);
            this.detailsLabel.TabIndex = 10;
            this.detailsLabel.Text = "Details";
            // 
            // helpRequestInProgressButton
            // 
            this.helpRequestInProgressButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.helpRequestInProgressButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.helpRequestInProgressButton.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            this.helpRequestInProgressButton.Location = new System.Drawing.Point(136, 6);
            this.helpRequestInProgressButton.Name = "helpRequestInProgressButton";
            this.helpRequestInProgressButton.Size = new System.Drawing.Size(160, 34);
            this.helpRequestInProgressButton.TabIndex = 11;
            this.helpRequestInProgressButton.Text = "Set status to \"In progress\"";
            this.helpRequestInProgressButton.UseVisualStyleBackColor = true;
            // 
            // helpRequestCancelButton
            // 
            this.helpRequestCancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.helpRequestCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.helpRequestCancelButton.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            this.helpRequestCancelButton.Location = new System.Drawing.Point(0, 3);
            this.helpRequestCancelButton.Name = "helpRequestCancelButton";
            this.helpRequestCancelButton.Size = new System.Drawing.Size(75, 34);
            this.helpRequestCancelButton.TabIndex = 9;
            this.helpRequestCancelButton.Text = "Cancel";
            this.helpRequestCancelButton.UseVisualStyleBackColor = true;
            // 
            // helpRequestPropertyGrid
            // 
            this.helpRequestPropertyGrid.AutoScroll = true;
            this.helpRequestPropertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.helpRequestPropertyGrid.CategoryComparer = null;
            this.helpRequestPropertyGrid.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.helpRequestPropertyGrid.Location = new System.Drawing.Point(3, 53);
            this.helpRequestPropertyGrid.MinLabelWidth = 80;
            this.helpRequestPropertyGrid.Name = "helpRequestPropertyGrid";
            this.helpRequestPropertyGrid.PropertyGridAdapter = null;
            this.helpRequestPropertyGrid.Size = new System.Drawing.Size(385, 282);
            this.helpRequestPropertyGrid.TabIndex = 8;
            this.helpRequestPropertyGrid.WrapContents = false;
            // 
            // helpRequestEditVariablesButton
            // 
            this.helpRequestEditVariablesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.helpRequestEditVariablesButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.helpRequestEditVariablesButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.helpRequestEditVariablesButton.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            this.helpRequestEditVariablesButton.Location = new System.Drawing.Point(299, 6);
            this.helpRequestEditVariablesButton.Name = "helpRequestEditVariablesButton";
            this.helpRequestEditVariablesButton.Size = new System.Drawing.Size(85, 34);
            this.helpRequestEditVariablesButton.TabIndex = 7;
            this.helpRequestEditVariablesButton.Text = "Edit variables";
            this.helpRequestEditVariablesButton.UseVisualStyleBackColor = true;
            // 
            // helpRequestResolveButton
            // 
            this.helpRequestResolveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.helpRequestResolveButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.helpRequestResolveButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.helpRequestResolveButton.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            this.helpRequestResolveButton.Location = new System.Drawing.Point(274, 3);
            this.helpRequestResolveButton.Name = "helpRequestResolveButton";
            this.helpRequestResolveButton.Size = new System.Drawing.Size(111, 34);
            this.helpRequestResolveButton.TabIndex = 6;
            this.helpRequestResolveButton.Text = "Send back to user";
            this.helpRequestResolveButton.UseVisualStyleBackColor = true;
            // 
            // helpRequestRetryButton
            // 
            this.helpRequestRetryButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.helpRequestRetryButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.helpRequestRetryButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.helpRequestRetryButton.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            this.helpRequestRetryButton.Location = new System.Drawing.Point(81, 3);
            this.helpRequestRetryButton.Name = "helpRequestRetryButton";
            this.helpRequestRetryButton.Size = new System.Drawing.Size(75, 34);
            this.helpRequestRetryButton.TabIndex = 5;
            this.helpRequestRetryButton.Text = "Retry";
            this.helpRequestRetryButton.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.helpRequestCancelButton);
            this.panel1.Controls.Add(this.helpRequestRetryButton);
            this.panel1.Controls.Add(this.helpRequestResolveButton);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(388, 44);
            this.panel1.TabIndex = 12;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.noItemSelectedLabel);
            this.panel2.Controls.Add(this.helpRequestInProgressButton);
            this.panel2.Controls.Add(this.helpRequestEditVariablesButton);
            this.panel2.Location = new System.Drawing.Point(3, 341);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(387, 47);
            this.panel2.TabIndex = 13;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Controls.Add(this.helpRequestPropertyGrid);
            this.flowLayoutPanel1.Controls.Add(this.panel2);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(13, 45);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(395, 452);
            this.flowLayoutPanel1.TabIndex = 14;
            // 
            // MonitoringHelpRequestDetailsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.detailsLabel);
            this.Name = "MonitoringHelpRequestDetailsControl";
            this.Size = new System.Drawing.Size(411, 500);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ElbeRix.Controls.Designable.DesignableButton helpRequestCancelButton;
        private ElbeRix.Controls.PropertyGrid.AmazingPropertyGrid helpRequestPropertyGrid;
        private ElbeRix.Controls.Designable.DesignableButton helpRequestEditVariablesButton;
        private ElbeRix.Controls.Designable.DesignableButton helpRequestResolveButton;
        private ElbeRix.Controls.Designable.DesignableButton helpRequestRetryButton;
        private System.Windows.Forms.Label noItemSelectedLabel;
        private System.Windows.Forms.Label detailsLabel;
        private ElbeRix.Controls.Designable.DesignableButton helpRequestInProgressButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    }
}
