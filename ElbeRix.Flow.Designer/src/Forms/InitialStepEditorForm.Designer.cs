namespace ElbeRix.Flow.Designer.Forms
{
    partial class InitialStepEditorForm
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
            editorPanel = new System.Windows.Forms.Panel();
            codeEditorPanel = new System.Windows.Forms.Panel();
            label3 = new System.Windows.Forms.Label();
            startMethodCombo = new System.Windows.Forms.ComboBox();
            cancelButton = new System.Windows.Forms.Button();
            editButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            RequiredCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            NameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            flowHelpProvider1 = new FlowHelpProvider();
            editorPanel.SuspendLayout();
            SuspendLayout();
            // 
            // editorPanel
            // 
            editorPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            editorPanel.Controls.Add(codeEditorPanel);
            editorPanel.Controls.Add(label3);
            editorPanel.Controls.Add(startMethodCombo);
            editorPanel.Location = new System.Drawing.Point(0, 0);
            editorPanel.Margin = new System.Windows.Forms.Padding(0);
            editorPanel.Name = "editorPanel";
            editorPanel.Size = new System.Drawing.Size(498, 405);
            editorPanel.TabIndex = 0;
            // 
            // codeEditorPanel
            // 
            codeEditorPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            codeEditorPanel.Location = new System.Drawing.Point(17, 63);
            codeEditorPanel.Name = "codeEditorPanel";
            codeEditorPanel.Size = new System.Drawing.Size(469, 330);
            codeEditorPanel.TabIndex = 8;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label3.Location = new System.Drawing.Point(14, 17);
            label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(134, 13);
            label3.TabIndex = 7;
            label3.Text = "How to Start Application";
            // 
            // startMethodCombo
            // 
            startMethodCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            startMethodCombo.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            startMethodCombo.FormattingEnabled = true;
            startMethodCombo.ItemHeight = 13;
            startMethodCombo.Items.AddRange(new object[] { "Without Parameters", "With Parameters", "From Inbox" });
            startMethodCombo.Location = new System.Drawing.Point(17, 35);
            startMethodCombo.Name = "startMethodCombo";
            startMethodCombo.Size = new System.Drawing.Size(170, 21);
            startMethodCombo.TabIndex = 6;
            startMethodCombo.SelectedIndexChanged += startMethodCombo_SelectedIndexChanged;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cancelButton.Location = new System.Drawing.Point(407, 408);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 1;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // editButton
            // 
            editButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            editButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
            editButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            editButton.Location = new System.Drawing.Point(326, 408);
            editButton.Name = "editButton";
            editButton.Size = new System.Drawing.Size(75, 23);
            editButton.TabIndex = 2;
            editButton.Text = "Edit";
            editButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            okButton.Location = new System.Drawing.Point(326, 408);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 2;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += OkButtonOnClick;
            // 
            // RequiredCol
            // 
            RequiredCol.HeaderText = "Required";
            RequiredCol.Name = "RequiredCol";
            // 
            // NameCol
            // 
            NameCol.HeaderText = "Name";
            NameCol.Name = "NameCol";
            // 
            // InitialStepEditorForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(498, 443);
            Controls.Add(editorPanel);
            Controls.Add(editButton);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            flowHelpProvider1.SetHelpKeyword(this, "flow-studio/applications/workflow/start-step");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InitialStepEditorForm";
            flowHelpProvider1.SetShowHelp(this, true);
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Edit Start Step";
            FormClosing += InitialStepEditorForm_FormClosing;
            Load += InitialStepEditorForm_OnLoad;
            editorPanel.ResumeLayout(false);
            editorPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel editorPanel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.DataGridViewCheckBoxColumn RequiredCol;
        private System.Windows.Forms.DataGridViewTextBoxColumn NameCol;
        private FlowHelpProvider flowHelpProvider1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox startMethodCombo;
        private System.Windows.Forms.Panel codeEditorPanel;
    }
}
