namespace ElbeRix.Flow.Designer.Controls.GridEditor
{
    partial class GridColumnEditorControl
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
            this.confTypePicker = new System.Windows.Forms.ComboBox();
            this.includeCheckbox = new System.Windows.Forms.CheckBox();
            this.downButton = new UnselectableButton();
            this.upButton = new UnselectableButton();
            this.dottedLineControl1 = new ElbeRix.Controls.DottedLineControl();
            this.clickThroughLabel2 = new ElbeRix.Controls.ClickThrough.ClickThroughLabel();
            this.clickThroughLabel1 = new ElbeRix.Controls.ClickThrough.ClickThroughLabel();
            this.outputNameTextBox = new ElbeRix.Controls.Variable.VariableNameTextBox();
            this.sourcePicker = new ElbeRix.Controls.Variable.VariableBrowserControl();
            this.SuspendLayout();
            // 
            // confTypePicker
            // 
            this.confTypePicker.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.confTypePicker.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.confTypePicker.FormattingEnabled = true;
            this.confTypePicker.Location = new System.Drawing.Point(180, 27);
            this.confTypePicker.Name = "confTypePicker";
            this.confTypePicker.Size = new System.Drawing.Size(112, 21);
            this.confTypePicker.TabIndex = 1;
            // 
            // includeCheckbox
            // 
            this.includeCheckbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.includeCheckbox.AutoSize = true;
            this.includeCheckbox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.includeCheckbox.Location = new System.Drawing.Point(514, 8);
            this.includeCheckbox.Name = "includeCheckbox";
            this.includeCheckbox.Size = new System.Drawing.Size(118, 17);
            this.includeCheckbox.TabIndex = 4;
            this.includeCheckbox.Text = "Include in Output";
            this.includeCheckbox.UseVisualStyleBackColor = true;
            // 
            // downButton
            // 
            this.downButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.downButton.FlatAppearance.BorderSize = 0;
            this.downButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.downButton.Image = ElbeRix.Flow.Designer.Properties.Resources.arrowdown;
            this.downButton.Location = new System.Drawing.Point(670, 32);
            this.downButton.Name = "downButton";
            this.downButton.Size = new System.Drawing.Size(23, 23);
            this.downButton.TabIndex = 8;
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new System.EventHandler(this.DownButton_Click);
            // 
            // upButton
            // 
            this.upButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.upButton.FlatAppearance.BorderSize = 0;
            this.upButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.upButton.Image = ElbeRix.Flow.Designer.Properties.Resources.arrowup;
            this.upButton.Location = new System.Drawing.Point(670, 6);
            this.upButton.Name = "upButton";
            this.upButton.Size = new System.Drawing.Size(23, 23);
            this.upButton.TabIndex = 7;
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += new System.EventHandler(this.UpButton_Click);
            // 
            // dottedLineControl1
            // 
            this.dottedLineControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dottedLineControl1.BackColor = System.Drawing.Color.Transparent;
            this.dottedLineControl1.Location = new System.Drawing.Point(659, 0);
            this.dottedLineControl1.Name = "dottedLineControl1";
            this.dottedLineControl1.Size = new System.Drawing.Size(14, 60);
            this.dottedLineControl1.TabIndex = 9;
            this.dottedLineControl1.Text = "dottedLineControl1";
            // 
            // clickThroughLabel2
            // 
            this.clickThroughLabel2.AutoSize = true;
            this.clickThroughLabel2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.clickThroughLabel2.Location = new System.Drawing.Point(177, 8);
            this.clickThroughLabel2.Name = "clickThroughLabel2";
            this.clickThroughLabel2.Size = new System.Drawing.Size(50, 13);
            this.clickThroughLabel2.TabIndex = 6;
            this.clickThroughLabel2.Text = "Show as";
            // 
            // clickThroughLabel1
            // 
            this.clickThroughLabel1.AutoSize = true;
            this.clickThroughLabel1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.clickThroughLabel1.Location = new System.Drawing.Point(8, 8);
            this.clickThroughLabel1.Name = "clickThroughLabel1";
            this.clickThroughLabel1.Size = new System.Drawing.Size(42, 13);
            this.clickThroughLabel1.TabIndex = 5;
            this.clickThroughLabel1.Text = "Source";
            // 
            // outputNameTextBox
            // 
            this.outputNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.outputNameTextBox.BackColor = System.Drawing.Color.White;
            this.outputNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.outputNameTextBox.Concealed = false;
            this.outputNameTextBox.HasBorder = false;
            this.outputNameTextBox.Location = new System.Drawing.Point(514, 26);
            this.outputNameTextBox.Name = "outputNameTextBox";
            this.outputNameTextBox.Size = new System.Drawing.Size(139, 22);
            this.outputNameTextBox.TabIndex = 2;
            this.outputNameTextBox.VariableType = default(ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable.VariableType);
            // 
            // sourcePicker
            // 
            this.sourcePicker.AllWhite = false;
            this.sourcePicker.Location = new System.Drawing.Point(8, 27);
            this.sourcePicker.Name = "sourcePicker";
            this.sourcePicker.Size = new System.Drawing.Size(166, 21);
            this.sourcePicker.TabIndex = 0;
            // 
            // GridColumnEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.dottedLineControl1);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.clickThroughLabel2);
            this.Controls.Add(this.clickThroughLabel1);
            this.Controls.Add(this.includeCheckbox);
            this.Controls.Add(this.outputNameTextBox);
            this.Controls.Add(this.confTypePicker);
            this.Controls.Add(this.sourcePicker);
            this.Name = "GridColumnEditorControl";
            this.Size = new System.Drawing.Size(698, 60);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ElbeRix.Controls.Variable.VariableBrowserControl sourcePicker;
        private System.Windows.Forms.ComboBox confTypePicker;
        private ElbeRix.Controls.Variable.VariableNameTextBox outputNameTextBox;
        private System.Windows.Forms.CheckBox includeCheckbox;
        private ElbeRix.Controls.ClickThrough.ClickThroughLabel clickThroughLabel1;
        private ElbeRix.Controls.ClickThrough.ClickThroughLabel clickThroughLabel2;
        private UnselectableButton upButton;
        private UnselectableButton downButton;
        private ElbeRix.Controls.DottedLineControl dottedLineControl1;
    }
}
