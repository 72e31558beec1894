namespace ElbeRix.Flow.Designer.Forms.ApplicationPackage
{
    partial class AddNewConnector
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AddConnectorButton = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.MappedConnectorCombobox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.ConnectorTypeLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.NewConnectorNameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // AddConnectorButton
            // 
            this.AddConnectorButton.AutoSize = true;
            this.AddConnectorButton.Location = new System.Drawing.Point(174, 128);
            this.AddConnectorButton.Name = "AddConnectorButton";
            this.AddConnectorButton.Size = new System.Drawing.Size(87, 23);
            this.AddConnectorButton.TabIndex = 0;
            this.AddConnectorButton.Text = "Add connector";
            this.AddConnectorButton.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.AddConnectorButton);
            this.panel2.Controls.Add(this.MappedConnectorCombobox);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.ConnectorTypeLabel);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.NewConnectorNameTextBox);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Location = new System.Drawing.Point(12, 6);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(301, 176);
            this.panel2.TabIndex = 1;
            // 
            // MappedConnectorCombobox
            // 
            this.MappedConnectorCombobox.BackColor = System.Drawing.SystemColors.Window;
            this.MappedConnectorCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MappedConnectorCombobox.FormattingEnabled = true;
            this.MappedConnectorCombobox.Location = new System.Drawing.Point(122, 85);
            this.MappedConnectorCombobox.Name = "MappedConnectorCombobox";
            this.MappedConnectorCombobox.Size = new System.Drawing.Size(139, 21);
            this.MappedConnectorCombobox.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(22, 88);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(75, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Mapped name";
            // 
            // ConnectorTypeLabel
            // 
            this.ConnectorTypeLabel.AutoSize = true;
            this.ConnectorTypeLabel.Location = new System.Drawing.Point(119, 55);
            this.ConnectorTypeLabel.Name = "ConnectorTypeLabel";
            this.ConnectorTypeLabel.Size = new System.Drawing.Size(82, 13);
            this.ConnectorTypeLabel.TabIndex = 3;
            this.ConnectorTypeLabel.Text = "Connector type ";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(66, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(31, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Type";
            // 
            // NewConnectorNameTextBox
            // 
            this.NewConnectorNameTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.NewConnectorNameTextBox.Location = new System.Drawing.Point(122, 20);
            this.NewConnectorNameTextBox.Name = "NewConnectorNameTextBox";
            this.NewConnectorNameTextBox.Size = new System.Drawing.Size(139, 20);
            this.NewConnectorNameTextBox.TabIndex = 1;
            this.NewConnectorNameTextBox.TextChanged += new System.EventHandler(this.NewConnectorNameTextBox_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(62, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name";
            // 
            // AddNewConnector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 194);
            this.Controls.Add(this.panel2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddNewConnector";
            this.ShowInTaskbar = false;
            this.Text = "Add new connector";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.Button AddConnectorButton;
        private System.Windows.Forms.Panel panel2;
        public System.Windows.Forms.ComboBox MappedConnectorCombobox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label ConnectorTypeLabel;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox NewConnectorNameTextBox;
        private System.Windows.Forms.Label label1;
    }
}
