namespace ElbeRix.Flow.Designer.Controls
{
    partial class HttpHeaderEditorControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ElbeRix.Flow.Designer.CodeEditor.WordTokenizer wordTokenizer1 = new ElbeRix.Flow.Designer.CodeEditor.WordTokenizer();
            this.nameCombo = new System.Windows.Forms.ComboBox();
            this.includeCheckBox = new System.Windows.Forms.CheckBox();
            this.removeButton = new System.Windows.Forms.Button();
            this.valueEditor = new ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl();
            this.SuspendLayout();
            // 
            // nameCombo
            // 
            this.nameCombo.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.nameCombo.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.nameCombo.FormattingEnabled = true;
            this.nameCombo.Items.AddRange(new object[] {
            "Accept",
            "Accept-Charset",
            "Accept-Datetime",
            "Accept-Language",
            "Authorization",
            "Content-Type",
            "Cookie",
            "If-Match",
            "If-Modified-Since",
            "If-None-Match",
            "If-Range",
            "If-Unmodified-Since"});
            this.nameCombo.Location = new System.Drawing.Point(33, 9);
            this.nameCombo.Name = "nameCombo";
            this.nameCombo.Size = new System.Drawing.Size(149, 21);
            this.nameCombo.TabIndex = 0;
            // 
            // includeCheckBox
            // 
            this.includeCheckBox.AutoSize = true;
            this.includeCheckBox.Location = new System.Drawing.Point(9, 12);
            this.includeCheckBox.Name = "includeCheckBox";
            this.includeCheckBox.Size = new System.Drawing.Size(15, 14);
            this.includeCheckBox.TabIndex = 1;
            this.includeCheckBox.TabStop = false;
            this.includeCheckBox.UseVisualStyleBackColor = true;
            // 
            // removeButton
            // 
            this.removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.removeButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.minus;
            this.removeButton.Location = new System.Drawing.Point(407, 9);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(21, 21);
            this.removeButton.TabIndex = 3;
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // valueEditor
            // 
            this.valueEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.valueEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.valueEditor.IsEditable = true;
            this.valueEditor.Location = new System.Drawing.Point(189, 9);
            this.valueEditor.Multiline = false;
            this.valueEditor.Name = "valueEditor";
            this.valueEditor.QuickTokenizer = null;
            this.valueEditor.SelectionEnd = 0;
            this.valueEditor.SelectionLength = 0;
            this.valueEditor.SelectionStart = 0;
            this.valueEditor.Size = new System.Drawing.Size(212, 21);
            this.valueEditor.SupportsFlowScriptPopUp = true;
            this.valueEditor.TabIndex = 1;
            this.valueEditor.Tokenizer = wordTokenizer1;
            this.valueEditor.WrapText = false;
            // 
            // HttpHeaderEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.valueEditor);
            this.Controls.Add(this.includeCheckBox);
            this.Controls.Add(this.nameCombo);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "HttpHeaderEditorControl";
            this.Size = new System.Drawing.Size(437, 34);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox nameCombo;
        private System.Windows.Forms.CheckBox includeCheckBox;
        private ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl valueEditor;
        private System.Windows.Forms.Button removeButton;
    }
}
