namespace ElbeRix.Flow.Designer.Controls
{
    partial class BlurbsEditorControl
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
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.firstMultiLanguageStringEditor = new ElbeRix.Flow.Designer.Controls.DoubleMultiLanguageStringEditorControl();
            this.headerTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.downButton = new ElbeRix.Flow.Designer.Controls.UnselectableButton();
            this.upButton = new ElbeRix.Flow.Designer.Controls.UnselectableButton();
            this.headerTableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.addButton.FlatAppearance.BorderSize = 0;
            this.addButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.plus;
            this.addButton.Location = new System.Drawing.Point(315, 1);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(25, 23);
            this.addButton.TabIndex = 1;
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.removeButton.FlatAppearance.BorderSize = 0;
            this.removeButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.minus;
            this.removeButton.Location = new System.Drawing.Point(346, 1);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(25, 23);
            this.removeButton.TabIndex = 2;
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // firstMultiLanguageStringEditor
            // 
            this.firstMultiLanguageStringEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.firstMultiLanguageStringEditor.Location = new System.Drawing.Point(3, 44);
            this.firstMultiLanguageStringEditor.Name = "firstMultiLanguageStringEditor";
            this.firstMultiLanguageStringEditor.Size = new System.Drawing.Size(368, 26);
            this.firstMultiLanguageStringEditor.TabIndex = 0;
            // 
            // headerTableLayout
            // 
            this.headerTableLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.headerTableLayout.ColumnCount = 2;
            this.headerTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.headerTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.headerTableLayout.Controls.Add(this.label1, 0, 1);
            this.headerTableLayout.Controls.Add(this.label2, 1, 1);
            this.headerTableLayout.Location = new System.Drawing.Point(75, 0);
            this.headerTableLayout.Name = "headerTableLayout";
            this.headerTableLayout.RowCount = 2;
            this.headerTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.headerTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.headerTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.headerTableLayout.Size = new System.Drawing.Size(296, 44);
            this.headerTableLayout.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(142, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Title";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // label2
            // 
            this.label2.AutoEllipsis = true;
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(151, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(142, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "Value";
            this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // downButton
            // 
            this.downButton.FlatAppearance.BorderSize = 0;
            this.downButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.downButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.arrowdown;
            this.downButton.Location = new System.Drawing.Point(8, 24);
            this.downButton.Name = "downButton";
            this.downButton.Size = new System.Drawing.Size(15, 15);
            this.downButton.TabIndex = 4;
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new System.EventHandler(this.DownButton_Click);
            // 
            // upButton
            // 
            this.upButton.FlatAppearance.BorderSize = 0;
            this.upButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.upButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.arrowup;
            this.upButton.Location = new System.Drawing.Point(27, 25);
            this.upButton.Name = "upButton";
            this.upButton.Size = new System.Drawing.Size(15, 15);
            this.upButton.TabIndex = 5;
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += new System.EventHandler(this.UpButton_Click);
            // 
            // BlurbsEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.firstMultiLanguageStringEditor);
            this.Controls.Add(this.headerTableLayout);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "BlurbsEditorControl";
            this.Size = new System.Drawing.Size(374, 70);
            this.headerTableLayout.ResumeLayout(false);
            this.headerTableLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button removeButton;
        private DoubleMultiLanguageStringEditorControl firstMultiLanguageStringEditor;
        private System.Windows.Forms.TableLayoutPanel headerTableLayout;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private UnselectableButton downButton;
        private UnselectableButton upButton;
    }
}
