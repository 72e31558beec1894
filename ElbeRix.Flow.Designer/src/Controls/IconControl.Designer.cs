using System.ComponentModel;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    partial class IconControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(IconControl));
            this.label1 = new System.Windows.Forms.Label();
            this.iconSelectorButton2 = new IconSelectorButton();
            this.iconSelectorButton1 = new IconSelectorButton();
            this.label2 = new System.Windows.Forms.Label();
            this.iconSelectorButton3 = new IconSelectorButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(51, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 17);
            this.label1.TabIndex = 17;
            this.label1.Text = "+";
            this.label1.UseMnemonic = false;
            // 
            // iconSelectorButton2
            // 
            this.iconSelectorButton2.BackColor = System.Drawing.Color.White;
            this.iconSelectorButton2.Image = ((System.Drawing.Image)(resources.GetObject("iconSelectorButton2.Image")));
            this.iconSelectorButton2.ImageString = null;
            this.iconSelectorButton2.InnerBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.iconSelectorButton2.Location = new System.Drawing.Point(71, 3);
            this.iconSelectorButton2.Name = "iconSelectorButton2";
            this.iconSelectorButton2.RenderBackFrame = true;
            this.iconSelectorButton2.Size = new System.Drawing.Size(42, 42);
            this.iconSelectorButton2.TabIndex = 18;
            this.iconSelectorButton2.UseVisualStyleBackColor = false;
            // 
            // iconSelectorButton1
            // 
            this.iconSelectorButton1.BackColor = System.Drawing.Color.White;
            this.iconSelectorButton1.Image = ((System.Drawing.Image)(resources.GetObject("iconSelectorButton1.Image")));
            this.iconSelectorButton1.ImageString = null;
            this.iconSelectorButton1.InnerBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.iconSelectorButton1.Location = new System.Drawing.Point(3, 3);
            this.iconSelectorButton1.Name = "iconSelectorButton1";
            this.iconSelectorButton1.RenderBackFrame = true;
            this.iconSelectorButton1.Size = new System.Drawing.Size(42, 42);
            this.iconSelectorButton1.TabIndex = 16;
            this.iconSelectorButton1.Text = "iconSelectorButton1";
            this.iconSelectorButton1.UseVisualStyleBackColor = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(121, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 17);
            this.label2.TabIndex = 19;
            this.label2.Text = "=";
            this.label2.UseMnemonic = false;
            // 
            // iconSelectorButton3
            // 
            this.iconSelectorButton3.BackColor = System.Drawing.Color.White;
            this.iconSelectorButton3.Image = ((System.Drawing.Image)(resources.GetObject("iconSelectorButton3.Image")));
            this.iconSelectorButton3.ImageString = null;
            this.iconSelectorButton3.InnerBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.iconSelectorButton3.Location = new System.Drawing.Point(144, 3);
            this.iconSelectorButton3.Name = "iconSelectorButton3";
            this.iconSelectorButton3.RenderBackFrame = true;
            this.iconSelectorButton3.Size = new System.Drawing.Size(42, 42);
            this.iconSelectorButton3.TabIndex = 20;
            this.iconSelectorButton3.UseVisualStyleBackColor = false;
            // 
            // IconControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.iconSelectorButton3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.iconSelectorButton2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.iconSelectorButton1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "IconControl";
            this.Size = new System.Drawing.Size(193, 48);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
