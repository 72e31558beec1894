/*
 * A dockable welcome page with an icon, two lines of text and a button that opens a hub web
 * address. The address is chosen from the Installation value given to the constructor.
 */
using System;
using System.Windows.Forms;
using ElbeRix.Controls.Designable;
using ElbeRix.Flow.Designer.Hub;

namespace ElbeRix.Flow.Designer.Dockables
{
    public class WelcomeDockable : FlowDockContent
    {
        private readonly Installation _installation;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private DesignableButton openHubButton;
        private PictureBox pictureBox1;

        public WelcomeDockable(Installation installation)
        {
            InitializeComponent();
            // In the designer, the custom colours and the installation are skipped, so
            // _installation keeps its default value.
            if (DesignMode)
                return;

            BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            // Colours for the button's normal, hover and pressed states, drawn with no border.
            openHubButton.Design = new ControlDesign
            {
                BorderSize = 0,
                BackColor = System.Drawing.Color.FromArgb(10, 100, 244),
                HoverBackColor = System.Drawing.Color.FromArgb(82, 144, 245),
                DownBackColor = System.Drawing.Color.FromArgb(106, 160, 246),
                ForeColor = System.Drawing.Color.White
            };
            _installation = installation;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Puts the icon at size 64 into the picture box, which centres it.
            pictureBox1.Image = ImageManager.GetImageBySize("empty-icon", 64);
        }

        private void openHubButton_Click(object sender, EventArgs e)
        {
            // The default address is used for any Installation other than Trunk, QA and Stage, and
            // each of those three has its own address.
            var link = "https://build.hub.example/";
            switch (_installation)
            {

                case Installation.Trunk:
                    link = "https://trunk.build.hub-dev.example";
                    break;
                case Installation.QA:
                    link = "https://qa.build.hub-dev.example";
                    break;
                case Installation.Stage:
                    link = "https://stage.build.hub-dev.example";
                    break;
            }

            // The chosen address is passed to Process.Start.
            System.Diagnostics.Process.Start(link);
        }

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

        #region Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.openHubButton = new ElbeRix.Controls.Designable.DesignableButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label1.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 175);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(773, 22);
            this.label1.TabIndex = 0;
            this.label1.Text = "Start creating Applications in the Hub";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.DimGray;
            this.label2.Location = new System.Drawing.Point(1, 200);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(776, 41);
            this.label2.TabIndex = 1;
            this.label2.Text = "Create your Applications in Flow Connect Hub to get started.\r\nYour apps will open" +
    " here when it is time to start building.";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // openHubButton
            // 
            this.openHubButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.openHubButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.openHubButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.openHubButton.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.openHubButton.Location = new System.Drawing.Point(306, 255);
            this.openHubButton.Name = "openHubButton";
            this.openHubButton.Size = new System.Drawing.Size(136, 36);
            this.openHubButton.TabIndex = 2;
            this.openHubButton.Text = "Open Flow Connect";
            this.openHubButton.UseVisualStyleBackColor = true;
            this.openHubButton.Click += new System.EventHandler(this.openHubButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pictureBox1.Location = new System.Drawing.Point(331, 86);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(86, 83);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // WelcomeDockable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(778, 483);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.openHubButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "WelcomeDockable";
            this.Text = "Welcome";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
