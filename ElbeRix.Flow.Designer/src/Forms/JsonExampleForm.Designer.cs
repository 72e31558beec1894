using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
   partial class JsonExampleForm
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
         infoLabel = new Label();
         exampleTextBox = new TextBox();
         okButton = new Button();
         cancelButton = new Button();
         SuspendLayout();
         // 
         // infoLabel
         // 
         infoLabel.AutoSize = true;
         infoLabel.Location = new Point(12, 9);
         infoLabel.Name = "infoLabel";
         infoLabel.Size = new Size(300, 13);
         infoLabel.TabIndex = 0;
         infoLabel.Text = "Paste an example of the JSON response to infer its type:";
         // 
         // exampleTextBox
         // 
         exampleTextBox.AcceptsReturn = true;
         exampleTextBox.AcceptsTab = true;
         exampleTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         exampleTextBox.Font = new Font("Consolas", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
         exampleTextBox.Location = new Point(12, 28);
         exampleTextBox.Multiline = true;
         exampleTextBox.Name = "exampleTextBox";
         exampleTextBox.ScrollBars = ScrollBars.Both;
         exampleTextBox.Size = new Size(460, 290);
         exampleTextBox.TabIndex = 1;
         exampleTextBox.WordWrap = false;
         // 
         // okButton
         // 
         okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         okButton.Location = new Point(316, 326);
         okButton.Name = "okButton";
         okButton.Size = new Size(75, 23);
         okButton.TabIndex = 2;
         okButton.Text = "OK";
         okButton.UseVisualStyleBackColor = true;
         okButton.Click += okButton_Click;
         // 
         // cancelButton
         // 
         cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         cancelButton.DialogResult = DialogResult.Cancel;
         cancelButton.Location = new Point(397, 326);
         cancelButton.Name = "cancelButton";
         cancelButton.Size = new Size(75, 23);
         cancelButton.TabIndex = 3;
         cancelButton.Text = "Cancel";
         cancelButton.UseVisualStyleBackColor = true;
         // 
         // JsonExampleForm
         // 
         AutoScaleDimensions = new SizeF(6F, 13F);
         AutoScaleMode = AutoScaleMode.Font;
         CancelButton = cancelButton;
         ClientSize = new Size(484, 361);
         Controls.Add(cancelButton);
         Controls.Add(okButton);
         Controls.Add(exampleTextBox);
         Controls.Add(infoLabel);
         Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
         MaximizeBox = false;
         MinimizeBox = false;
         Name = "JsonExampleForm";
         ShowIcon = false;
         ShowInTaskbar = false;
         StartPosition = FormStartPosition.CenterParent;
         Text = "Infer type from JSON example";
         ResumeLayout(false);
         PerformLayout();
      }

      #endregion

      private Label infoLabel;
      private TextBox exampleTextBox;
      private Button okButton;
      private Button cancelButton;
   }
}
