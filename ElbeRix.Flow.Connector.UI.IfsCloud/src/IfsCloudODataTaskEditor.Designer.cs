namespace ElbeRix.Flow.Connector.UI
{
    partial class IfsCloudODataTaskEditor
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
   this.label5 = new System.Windows.Forms.Label();
   this.scriptCodeEditor = new ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl();
   this.SuspendLayout();
   // 
   // label5
   // 
   this.label5.AutoSize = true;
   this.label5.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
   this.label5.Location = new System.Drawing.Point(8, 4);
   this.label5.Name = "label5";
   this.label5.Size = new System.Drawing.Size(36, 13);
   this.label5.TabIndex = 18;
   this.label5.Text = "Script";
   // 
   // scriptCodeEditor
   // 
   this.scriptCodeEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
   this.scriptCodeEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
   this.scriptCodeEditor.IsEditable = true;
   this.scriptCodeEditor.Location = new System.Drawing.Point(88, 3);
   this.scriptCodeEditor.Multiline = false;
   this.scriptCodeEditor.Name = "scriptCodeEditor";
   this.scriptCodeEditor.QuickTokenizer = null;
   this.scriptCodeEditor.SelectionEnd = 0;
   this.scriptCodeEditor.SelectionLength = 0;
   this.scriptCodeEditor.SelectionStart = 0;
   this.scriptCodeEditor.Size = new System.Drawing.Size(435, 369);
   this.scriptCodeEditor.SupportsFlowScriptPopUp = true;
   this.scriptCodeEditor.TabIndex = 20;
   this.scriptCodeEditor.Tokenizer = new ElbeRix.Flow.Designer.CodeEditor.WordTokenizer();
   this.scriptCodeEditor.WrapText = false;
   this.scriptCodeEditor.TextChanged += new System.EventHandler(this.scriptCodeEditor_TextChanged);
   // 
   // IfsCloudODataTaskEditor
   // 
   this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
   this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
   this.Controls.Add(this.scriptCodeEditor);
   this.Controls.Add(this.label5);
   this.Name = "IfsCloudODataTaskEditor";
   this.Size = new System.Drawing.Size(526, 375);
   this.ResumeLayout(false);
   this.PerformLayout();
  }

  #endregion

  private System.Windows.Forms.Label label5;
  private ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl scriptCodeEditor;
 }
}
