namespace ElbeRix.Flow.Designer.Forms
{
    partial class KeysEditorForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeysEditorForm));
            btnAddKey = new System.Windows.Forms.Button();
            btnDelete = new System.Windows.Forms.Button();
            keyList = new System.Windows.Forms.ListView();
            ok = new System.Windows.Forms.Button();
            cancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // btnAddKey
            // 
            btnAddKey.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
            btnAddKey.Location = new System.Drawing.Point(13, 445);
            btnAddKey.Name = "btnAddKey";
            btnAddKey.Size = new System.Drawing.Size(91, 28);
            btnAddKey.TabIndex = 1;
            btnAddKey.Text = "Add Key";
            btnAddKey.UseVisualStyleBackColor = true;
            btnAddKey.Click += BtnAddKey_Click;
            // 
            // btnDelete
            // 
            btnDelete.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
            btnDelete.Location = new System.Drawing.Point(110, 445);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new System.Drawing.Size(103, 28);
            btnDelete.TabIndex = 2;
            btnDelete.Text = "Delete Key";
            btnDelete.UseVisualStyleBackColor = true;
            btnDelete.Click += BtnDelete_Click;
            // 
            // keyList
            // 
            keyList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            keyList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            keyList.HideSelection = false;
            keyList.LabelEdit = true;
            keyList.Location = new System.Drawing.Point(13, 22);
            keyList.Name = "keyList";
            keyList.Size = new System.Drawing.Size(511, 401);
            keyList.TabIndex = 3;
            keyList.UseCompatibleStateImageBehavior = false;
            keyList.View = System.Windows.Forms.View.List;
            // 
            // ok
            // 
            ok.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            ok.Location = new System.Drawing.Point(328, 445);
            ok.Name = "ok";
            ok.Size = new System.Drawing.Size(97, 28);
            ok.TabIndex = 4;
            ok.Text = "OK";
            ok.UseVisualStyleBackColor = true;
            // 
            // cancel
            // 
            cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancel.Location = new System.Drawing.Point(431, 445);
            cancel.Name = "cancel";
            cancel.Size = new System.Drawing.Size(93, 28);
            cancel.TabIndex = 5;
            cancel.Text = "Cancel";
            cancel.UseVisualStyleBackColor = true;
            // 
            // KeysEditorForm
            // 
            AcceptButton = ok;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(539, 495);
            Controls.Add(cancel);
            Controls.Add(ok);
            Controls.Add(keyList);
            Controls.Add(btnDelete);
            Controls.Add(btnAddKey);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Name = "KeysEditorForm";
            Text = "KeysEditorForm";
            ResumeLayout(false);
        }

        #endregion
    }
}
