using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
   partial class StudioCrashReportForm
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
         messageLabel = new Label();
         reportBox = new TextBox();
         closeButton = new Button();
         SuspendLayout();
         // 
         // messageLabel
         // 
         messageLabel.AutoSize = true;
         messageLabel.Location = new Point(12, 12);
         messageLabel.Name = "messageLabel";
         messageLabel.Size = new Size(330, 13);
         messageLabel.TabIndex = 0;
         messageLabel.Text = "Flow Studio ran into an unexpected error and has to close. Details:";
         // 
         // reportBox
         // 
         reportBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         reportBox.Location = new Point(15, 32);
         reportBox.Multiline = true;
         reportBox.Name = "reportBox";
         reportBox.ReadOnly = true;
         reportBox.ScrollBars = ScrollBars.Both;
         reportBox.Size = new Size(557, 280);
         reportBox.TabIndex = 1;
         reportBox.WordWrap = false;
         // 
         // closeButton
         // 
         closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         closeButton.DialogResult = DialogResult.OK;
         closeButton.Location = new Point(497, 322);
         closeButton.Name = "closeButton";
         closeButton.Size = new Size(75, 23);
         closeButton.TabIndex = 2;
         closeButton.Text = "Close";
         closeButton.UseVisualStyleBackColor = true;
         // 
         // StudioCrashReportForm
         // 
         AcceptButton = closeButton;
         AutoScaleDimensions = new SizeF(6F, 13F);
         AutoScaleMode = AutoScaleMode.Font;
         CancelButton = closeButton;
         ClientSize = new Size(584, 357);
         Controls.Add(closeButton);
         Controls.Add(reportBox);
         Controls.Add(messageLabel);
         Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
         MaximizeBox = false;
         MinimizeBox = false;
         Name = "StudioCrashReportForm";
         ShowIcon = false;
         StartPosition = FormStartPosition.CenterScreen;
         Text = "Flow Studio Crash Report";
         ResumeLayout(false);
         PerformLayout();
      }

      #endregion

      private Label messageLabel;
      private TextBox reportBox;
      private Button closeButton;
   }
}
