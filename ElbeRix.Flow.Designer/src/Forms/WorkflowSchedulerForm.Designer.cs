namespace ElbeRix.Flow.Designer.Forms
{
    partial class WorkflowSchedulerForm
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
            this.enabledCheckBox = new System.Windows.Forms.CheckBox();
            this.machineUserLabel = new System.Windows.Forms.Label();
            this.machineUserComboBox = new System.Windows.Forms.ComboBox();
            this.startLabel = new System.Windows.Forms.Label();
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.repeatCheckBox = new System.Windows.Forms.CheckBox();
            this.intervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.intervalUnitComboBox = new System.Windows.Forms.ComboBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.statusTextLabel = new System.Windows.Forms.Label();
            this.errorLabel = new System.Windows.Forms.Label();
            this.runNowButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // enabledCheckBox
            // 
            this.enabledCheckBox.AutoSize = true;
            this.enabledCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.enabledCheckBox.Location = new System.Drawing.Point(12, 12);
            this.enabledCheckBox.Name = "enabledCheckBox";
            this.enabledCheckBox.Size = new System.Drawing.Size(205, 17);
            this.enabledCheckBox.TabIndex = 0;
            this.enabledCheckBox.Text = "Start this workflow on a schedule";
            this.enabledCheckBox.UseVisualStyleBackColor = true;
            // 
            // machineUserLabel
            // 
            this.machineUserLabel.AutoSize = true;
            this.machineUserLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.machineUserLabel.Location = new System.Drawing.Point(12, 43);
            this.machineUserLabel.Name = "machineUserLabel";
            this.machineUserLabel.Size = new System.Drawing.Size(40, 13);
            this.machineUserLabel.TabIndex = 1;
            this.machineUserLabel.Text = "Run as";
            // 
            // machineUserComboBox
            // 
            this.machineUserComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.machineUserComboBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.machineUserComboBox.Location = new System.Drawing.Point(110, 40);
            this.machineUserComboBox.Name = "machineUserComboBox";
            this.machineUserComboBox.Size = new System.Drawing.Size(210, 21);
            this.machineUserComboBox.TabIndex = 2;
            // 
            // startLabel
            // 
            this.startLabel.AutoSize = true;
            this.startLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.startLabel.Location = new System.Drawing.Point(12, 71);
            this.startLabel.Name = "startLabel";
            this.startLabel.Size = new System.Drawing.Size(57, 13);
            this.startLabel.TabIndex = 3;
            this.startLabel.Text = "First start";
            // 
            // startDateTimePicker
            // 
            this.startDateTimePicker.CustomFormat = "yyyy-MM-dd HH:mm";
            this.startDateTimePicker.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDateTimePicker.Location = new System.Drawing.Point(110, 68);
            this.startDateTimePicker.Name = "startDateTimePicker";
            this.startDateTimePicker.Size = new System.Drawing.Size(210, 22);
            this.startDateTimePicker.TabIndex = 4;
            // 
            // repeatCheckBox
            // 
            this.repeatCheckBox.AutoSize = true;
            this.repeatCheckBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.repeatCheckBox.Location = new System.Drawing.Point(12, 99);
            this.repeatCheckBox.Name = "repeatCheckBox";
            this.repeatCheckBox.Size = new System.Drawing.Size(90, 17);
            this.repeatCheckBox.TabIndex = 5;
            this.repeatCheckBox.Text = "Repeat every";
            this.repeatCheckBox.UseVisualStyleBackColor = true;
            this.repeatCheckBox.CheckedChanged += new System.EventHandler(this.RepeatCheckBoxOnCheckedChanged);
            // 
            // intervalNumericUpDown
            // 
            this.intervalNumericUpDown.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.intervalNumericUpDown.Location = new System.Drawing.Point(110, 97);
            this.intervalNumericUpDown.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.intervalNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.intervalNumericUpDown.Name = "intervalNumericUpDown";
            this.intervalNumericUpDown.Size = new System.Drawing.Size(60, 22);
            this.intervalNumericUpDown.TabIndex = 6;
            this.intervalNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // intervalUnitComboBox
            // 
            this.intervalUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.intervalUnitComboBox.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.intervalUnitComboBox.Location = new System.Drawing.Point(176, 97);
            this.intervalUnitComboBox.Name = "intervalUnitComboBox";
            this.intervalUnitComboBox.Size = new System.Drawing.Size(144, 21);
            this.intervalUnitComboBox.TabIndex = 7;
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.statusLabel.Location = new System.Drawing.Point(12, 131);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(47, 13);
            this.statusLabel.TabIndex = 8;
            this.statusLabel.Text = "Last run";
            // 
            // statusTextLabel
            // 
            this.statusTextLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.statusTextLabel.ForeColor = System.Drawing.Color.DimGray;
            this.statusTextLabel.Location = new System.Drawing.Point(110, 131);
            this.statusTextLabel.Name = "statusTextLabel";
            this.statusTextLabel.Size = new System.Drawing.Size(210, 30);
            this.statusTextLabel.TabIndex = 9;
            // 
            // errorLabel
            // 
            this.errorLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.errorLabel.ForeColor = System.Drawing.Color.Firebrick;
            this.errorLabel.Location = new System.Drawing.Point(12, 165);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new System.Drawing.Size(308, 30);
            this.errorLabel.TabIndex = 10;
            // 
            // runNowButton
            // 
            this.runNowButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.runNowButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.runNowButton.Location = new System.Drawing.Point(12, 200);
            this.runNowButton.Name = "runNowButton";
            this.runNowButton.Size = new System.Drawing.Size(75, 23);
            this.runNowButton.TabIndex = 11;
            this.runNowButton.Text = "Run now";
            this.runNowButton.UseVisualStyleBackColor = true;
            this.runNowButton.Click += new System.EventHandler(this.RunNowButtonOnClick);
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.saveButton.Location = new System.Drawing.Point(164, 200);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 12;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.SaveButtonOnClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.cancelButton.Location = new System.Drawing.Point(245, 200);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // WorkflowSchedulerForm
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(332, 235);
            this.Controls.Add(this.enabledCheckBox);
            this.Controls.Add(this.machineUserLabel);
            this.Controls.Add(this.machineUserComboBox);
            this.Controls.Add(this.startLabel);
            this.Controls.Add(this.startDateTimePicker);
            this.Controls.Add(this.repeatCheckBox);
            this.Controls.Add(this.intervalNumericUpDown);
            this.Controls.Add(this.intervalUnitComboBox);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.statusTextLabel);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.runNowButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.cancelButton);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WorkflowSchedulerForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Schedule";
            ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox enabledCheckBox;
        private System.Windows.Forms.Label machineUserLabel;
        private System.Windows.Forms.ComboBox machineUserComboBox;
        private System.Windows.Forms.Label startLabel;
        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.CheckBox repeatCheckBox;
        private System.Windows.Forms.NumericUpDown intervalNumericUpDown;
        private System.Windows.Forms.ComboBox intervalUnitComboBox;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label statusTextLabel;
        private System.Windows.Forms.Label errorLabel;
        private System.Windows.Forms.Button runNowButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
