namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
	using System.Drawing;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using ElbeRix.Flow.Engine.Runtime.UI;
	using ElbeRix.Flow.Icons;

	public partial class SubTaskTesterControl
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
            this.iconPictureBox = new System.Windows.Forms.PictureBox();
            this.taskTextLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // iconPictureBox
            // 
            this.iconPictureBox.Location = new System.Drawing.Point(4, 4);
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.Size = new System.Drawing.Size(39, 42);
            this.iconPictureBox.TabIndex = 0;
            this.iconPictureBox.TabStop = false;
            // 
            // taskTextLabel
            // 
            this.taskTextLabel.AutoSize = true;
            this.taskTextLabel.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.taskTextLabel.Location = new System.Drawing.Point(49, 15);
            this.taskTextLabel.Name = "taskTextLabel";
            this.taskTextLabel.Size = new System.Drawing.Size(61, 17);
            this.taskTextLabel.TabIndex = 1;
            this.taskTextLabel.Text = "Sub Task";
            // 
            // SubTaskTesterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.taskTextLabel);
            this.Controls.Add(this.iconPictureBox);
            this.Name = "SubTaskTesterControl";
            this.Size = new System.Drawing.Size(267, 49);
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.PictureBox iconPictureBox;
        private System.Windows.Forms.Label taskTextLabel;
    }
}
