namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
    public partial class SubTaskBlurbTesterControl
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
            this.blurbsTextBox = new System.Windows.Forms.TextBox();
            this.iconPictureBox = new System.Windows.Forms.PictureBox();
            this.taskTextLabel = new System.Windows.Forms.Label();
            this.execPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.execPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // blurbsTextBox
            // 
            this.blurbsTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.blurbsTextBox.Enabled = false;
            this.blurbsTextBox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                ((byte)(238)));
            this.blurbsTextBox.Location = new System.Drawing.Point(0, 45);
            this.blurbsTextBox.Name = "blurbsTextBox";
            this.blurbsTextBox.ReadOnly = true;
            this.blurbsTextBox.Size = new System.Drawing.Size(267, 15);
            this.blurbsTextBox.TabIndex = 0;
            this.blurbsTextBox.Text = "Blurbs";
            // 
            // iconPictureBox
            // 
            this.iconPictureBox.Location = new System.Drawing.Point(4, 4);
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.Size = new System.Drawing.Size(35, 35);
            this.iconPictureBox.TabIndex = 1;
            this.iconPictureBox.TabStop = false;
            // 
            // taskTextLabel
            // 
            this.taskTextLabel.AutoSize = true;
            this.taskTextLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                ((byte)(238)));
            this.taskTextLabel.Location = new System.Drawing.Point(45, 13);
            this.taskTextLabel.Name = "taskTextLabel";
            this.taskTextLabel.Size = new System.Drawing.Size(56, 17);
            this.taskTextLabel.TabIndex = 2;
            this.taskTextLabel.Text = "Subtask";
            // 
            // execPictureBox
            // 
            this.execPictureBox.Location = new System.Drawing.Point(242, 13);
            this.execPictureBox.Name = "execPictureBox";
            this.execPictureBox.Size = new System.Drawing.Size(22, 22);
            this.execPictureBox.TabIndex = 3;
            this.execPictureBox.TabStop = false;
            // 
            // SubTaskBlurbTesterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.execPictureBox);
            this.Controls.Add(this.taskTextLabel);
            this.Controls.Add(this.iconPictureBox);
            this.Controls.Add(this.blurbsTextBox);
            this.Name = "SubTaskBlurbTesterControl";
            this.Size = new System.Drawing.Size(267, 60);
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.execPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.TextBox blurbsTextBox;
        private System.Windows.Forms.PictureBox iconPictureBox;
        private System.Windows.Forms.Label taskTextLabel;
        private System.Windows.Forms.PictureBox execPictureBox;
    }
}
