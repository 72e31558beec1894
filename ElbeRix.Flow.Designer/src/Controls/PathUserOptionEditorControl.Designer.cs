using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace ElbeRix.Flow.Designer.Controls
{
  public class PathUserOptionEditorControl : UserControl
  {
    private IContainer components;
    private TextBox pathLabelTextBox;
    private TextBox optionTextTextBox;
    private Label targetStepLabel;

    public PathUserOptionEditorControl()
    {
      InitializeComponent();
    }

    public string PathLabel
    {
      get
      {
        return pathLabelTextBox.Text;
      }
      set
      {
        pathLabelTextBox.Text = value;
      }
    }

    public string OptionText
    {
      get
      {
        return optionTextTextBox.Text;
      }
      set
      {
        optionTextTextBox.Text = value;
      }
    }

    public string TargetStepName
    {
      set
      {
        targetStepLabel.Text = " → " + value;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.pathLabelTextBox = new TextBox();
      this.optionTextTextBox = new TextBox();
      this.targetStepLabel = new Label();
      Label label1 = new Label();
      Label label2 = new Label();
      this.SuspendLayout();
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Location = new Point(4, 11);
      label1.Name = "label1";
      label1.Size = new Size(68, 13);
      label1.TabIndex = 0;
      label1.Text = "Route Label:";
      label1.TextAlign = ContentAlignment.TopRight;
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Location = new Point(7, 38);
      label2.Name = "label2";
      label2.Size = new Size(65, 13);
      label2.TabIndex = 2;
      label2.Text = "Option Text:";
      label2.TextAlign = ContentAlignment.TopRight;
      // 
      // pathLabelTextBox
      // 
      this.pathLabelTextBox.Location = new Point(78, 8);
      this.pathLabelTextBox.Name = "pathLabelTextBox";
      this.pathLabelTextBox.Size = new Size(137, 20);
      this.pathLabelTextBox.TabIndex = 1;
      // 
      // optionTextTextBox
      // 
      this.optionTextTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.optionTextTextBox.Location = new Point(78, 35);
      this.optionTextTextBox.Name = "optionTextTextBox";
      this.optionTextTextBox.Size = new Size(361, 20);
      this.optionTextTextBox.TabIndex = 3;
      // 
      // targetStepLabel
      // 
      this.targetStepLabel.AutoSize = true;
      this.targetStepLabel.Location = new Point(221, 11);
      this.targetStepLabel.Name = "targetStepLabel";
      this.targetStepLabel.Size = new Size(84, 13);
      this.targetStepLabel.TabIndex = 4;
      this.targetStepLabel.Text = "(Not connected)";
      // 
      // PathUserOptionEditorControl
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.targetStepLabel);
      this.Controls.Add(this.optionTextTextBox);
      this.Controls.Add(label2);
      this.Controls.Add(this.pathLabelTextBox);
      this.Controls.Add(label1);
      this.Name = "PathUserOptionEditorControl";
      this.Size = new Size(450, 64);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
