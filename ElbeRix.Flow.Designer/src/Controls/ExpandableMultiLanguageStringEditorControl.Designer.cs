namespace ElbeRix.Flow.Designer.Controls
{
    partial class ExpandableMultiLanguageStringEditorControl
    {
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
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.firstMultiLanguageStringEditor = new MultiLanguageStringEditorControl();
            this.SuspendLayout();
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.addButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.plus;
            this.addButton.Location = new System.Drawing.Point(181, 1);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(25, 23);
            this.addButton.TabIndex = 1;
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.removeButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.minus;
            this.removeButton.Location = new System.Drawing.Point(212, 1);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(25, 23);
            this.removeButton.TabIndex = 2;
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // firstMultiLanguageStringEditor
            // 
            this.firstMultiLanguageStringEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.firstMultiLanguageStringEditor.Location = new System.Drawing.Point(3, 1);
            this.firstMultiLanguageStringEditor.Name = "firstMultiLanguageStringEditor";
            this.firstMultiLanguageStringEditor.Size = new System.Drawing.Size(172, 23);
            this.firstMultiLanguageStringEditor.TabIndex = 0;
            // 
            // ExpandableMultiLanguageStringEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.firstMultiLanguageStringEditor);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ExpandableMultiLanguageStringEditorControl";
            this.Size = new System.Drawing.Size(240, 27);
            this.ResumeLayout(false);
        }

        private MultiLanguageStringEditorControl firstMultiLanguageStringEditor;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button removeButton;
    }
}
