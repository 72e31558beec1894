namespace ElbeRix.Flow.Designer.Controls
{
	partial class EventMappingControl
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
			this.eventLabel = new System.Windows.Forms.Label();
			this.labelWorkflow = new System.Windows.Forms.Label();
			this.labelUser = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.comboBoxUsers = new global::ElbeRix.Controls.White.WhiteComboBox();
			this.line1 = new DevAge.Windows.Forms.Line();
			this.subTaskVersionPickerControl = new SubTaskVersionPickerControl();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// eventLabel
			// 
			this.eventLabel.AutoSize = true;
			this.eventLabel.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.eventLabel.Location = new System.Drawing.Point(3, 11);
			this.eventLabel.Name = "eventLabel";
			this.eventLabel.Size = new System.Drawing.Size(81, 20);
			this.eventLabel.TabIndex = 0;
			this.eventLabel.Text = "eventLabel";
			// 
			// labelWorkflow
			// 
			this.labelWorkflow.AutoSize = true;
			this.labelWorkflow.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelWorkflow.ForeColor = System.Drawing.Color.Silver;
			this.labelWorkflow.Location = new System.Drawing.Point(233, 16);
			this.labelWorkflow.Name = "labelWorkflow";
			this.labelWorkflow.Size = new System.Drawing.Size(61, 13);
			this.labelWorkflow.TabIndex = 4;
			this.labelWorkflow.Text = "Workflow:";
			// 
			// labelUser
			// 
			this.labelUser.AutoSize = true;
			this.labelUser.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelUser.ForeColor = System.Drawing.Color.Silver;
			this.labelUser.Location = new System.Drawing.Point(652, 16);
			this.labelUser.Name = "labelUser";
			this.labelUser.Size = new System.Drawing.Size(39, 13);
			this.labelUser.TabIndex = 5;
			this.labelUser.Text = "Login:";
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.subTaskVersionPickerControl);
			this.panel1.Location = new System.Drawing.Point(300, 11);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(318, 25);
			this.panel1.TabIndex = 7;
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.comboBoxUsers);
			this.panel2.ForeColor = System.Drawing.SystemColors.WindowText;
			this.panel2.Location = new System.Drawing.Point(697, 11);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(224, 25);
			this.panel2.TabIndex = 8;
			// 
			// comboBoxUsers
			// 
			this.comboBoxUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxUsers.BackColor = System.Drawing.Color.White;
			this.comboBoxUsers.Color1 = System.Drawing.Color.White;
			this.comboBoxUsers.Color2 = System.Drawing.Color.Gainsboro;
			this.comboBoxUsers.Color3 = System.Drawing.Color.White;
			this.comboBoxUsers.Color4 = System.Drawing.Color.PaleGoldenrod;
			this.comboBoxUsers.DrawMode = System.Windows.Forms.DrawMode.Normal;
			this.comboBoxUsers.DropDownHeight = 200;
			this.comboBoxUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUsers.DropDownWidth = 224;
			this.comboBoxUsers.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxUsers.IsDroppedDown = false;
			this.comboBoxUsers.ItemHeight = 13;
			this.comboBoxUsers.Location = new System.Drawing.Point(-1, -1);
			this.comboBoxUsers.MaxDropDownItems = 8;
			this.comboBoxUsers.Name = "comboBoxUsers";
			this.comboBoxUsers.SelectedIndex = -1;
			this.comboBoxUsers.SelectedItem = null;
			this.comboBoxUsers.Size = new System.Drawing.Size(224, 21);
			this.comboBoxUsers.Soreted = false;
			this.comboBoxUsers.TabIndex = 3;
			this.comboBoxUsers.Text = "comboBoxUsers";
			// 
			// line1
			// 
			this.line1.BackColor = System.Drawing.SystemColors.ControlLight;
			this.line1.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			this.line1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.line1.FirstColor = System.Drawing.SystemColors.ControlDark;
			this.line1.LineStyle = DevAge.Windows.Forms.LineStyle.Horizontal;
			this.line1.Location = new System.Drawing.Point(0, 48);
			this.line1.Name = "line1";
			this.line1.SecondColor = System.Drawing.SystemColors.ControlLightLight;
			this.line1.Size = new System.Drawing.Size(928, 2);
			this.line1.TabIndex = 6;
			this.line1.TabStop = false;
			// 
			// subTaskVersionPickerControl
			// 
			this.subTaskVersionPickerControl.BackColor = System.Drawing.Color.White;
			this.subTaskVersionPickerControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.subTaskVersionPickerControl.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.subTaskVersionPickerControl.ItemFlags = ServerContentPickerControl.ItemFlags.Fragments;
			this.subTaskVersionPickerControl.Location = new System.Drawing.Point(0, 0);
			this.subTaskVersionPickerControl.Name = "subTaskVersionPickerControl";
			this.subTaskVersionPickerControl.ShowNewButton = true;
			this.subTaskVersionPickerControl.ShowOpenButton = false;
			this.subTaskVersionPickerControl.Size = new System.Drawing.Size(316, 23);
			this.subTaskVersionPickerControl.TabIndex = 1;
			// 
			// EventMappingControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.line1);
			this.Controls.Add(this.labelUser);
			this.Controls.Add(this.labelWorkflow);
			this.Controls.Add(this.eventLabel);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "EventMappingControl";
			this.Size = new System.Drawing.Size(928, 50);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label eventLabel;
		private SubTaskVersionPickerControl subTaskVersionPickerControl;
		private global::ElbeRix.Controls.White.WhiteComboBox comboBoxUsers;
		private System.Windows.Forms.Label labelWorkflow;
		private System.Windows.Forms.Label labelUser;
		private DevAge.Windows.Forms.Line line1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
	}
}
