namespace ElbeRix.Flow.Designer.Dockables
{
    partial class FlowServerContentDockable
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
            this.pickerControl = new ElbeRix.Flow.Designer.Controls.ServerContentPickerControl();
            this.helpProvider = new ElbeRix.Flow.Designer.FlowHelpProvider();
            this.SuspendLayout();
            // 
            // pickerControl
            // 
            this.pickerControl.AllowDragAndDrop = false;
            this.pickerControl.AllowRename = false;
            this.pickerControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pickerControl.BackColor = System.Drawing.Color.White;
            this.pickerControl.ExcludeSeeded = false;
            this.pickerControl.Location = new System.Drawing.Point(0, 0);
            this.pickerControl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.pickerControl.Name = "pickerControl";
            this.pickerControl.OpenOnSingleClick = false;
            this.pickerControl.Size = new System.Drawing.Size(134, 277);
            this.pickerControl.TabIndex = 0;
            // 
            // FlowServerContentDockable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(134, 277);
            this.Controls.Add(this.pickerControl);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.helpProvider.SetHelpKeyword(this, "flow-studio/applications/server-content");
            this.Name = "FlowServerContentDockable";
            this.helpProvider.SetShowHelp(this, true);
            this.ShowInTaskbar = false;
            this.Text = "Server Content";
            this.ResumeLayout(false);

        }

        #endregion

        private Controls.ServerContentPickerControl pickerControl;
        private ElbeRix.Flow.Designer.FlowHelpProvider helpProvider;

    }
}
