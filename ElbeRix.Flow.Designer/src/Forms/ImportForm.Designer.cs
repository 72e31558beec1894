using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
   partial class ImportForm
   {
      /// <summary>
      ///  Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      ///  Clean up any resources being used.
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
      ///  Required method for Designer support - do not modify
      ///  the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         wizard = new ElbeRix.Controls.Wizard.Wizard();
         SuspendLayout();
         // 
         // wizard
         // 
         wizard.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         wizard.Location = new Point(13, 13);
         wizard.Name = "wizard";
         wizard.Size = new Size(577, 393);
         wizard.TabIndex = 0;
         // 
         // ImportForm
         // 
         AutoScaleDimensions = new SizeF(6F, 13F);
         AutoScaleMode = AutoScaleMode.Font;
         ClientSize = new Size(604, 417);
         Controls.Add(wizard);
         Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
         MaximizeBox = false;
         MinimizeBox = false;
         Name = "ImportForm";
         ShowIcon = false;
         StartPosition = FormStartPosition.CenterScreen;
         Text = "Import Applications";
         ResumeLayout(false);
      }

      #endregion

      private ElbeRix.Controls.Wizard.Wizard wizard;
   }
}
