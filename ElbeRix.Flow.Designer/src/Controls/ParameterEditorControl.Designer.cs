using Engine.Scripting2;
using ElbeRix.Controls.Variable;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
  public class ParameterEditorControl : UserControl
  {
    private System.ComponentModel.IContainer components;
    private TextBox parameterNameTextBox;
    private ComboBox parameterValueComboBox;

    public ParameterEditorControl()
    {
      InitializeComponent();
    }

    public void Bind(IEnumerable<ParameterMapping> rows)
    {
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
      this.parameterNameTextBox = new TextBox();
      this.parameterValueComboBox = new ComboBox();
      Label label1 = new Label();
      Label label2 = new Label();
      this.SuspendLayout();
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Location = new System.Drawing.Point(0, 4);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(38, 13);
      label1.TabIndex = 0;
      label1.Text = "Name:";
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Location = new System.Drawing.Point(151, 4);
      label2.Name = "label2";
      label2.Size = new System.Drawing.Size(37, 13);
      label2.TabIndex = 1;
      label2.Text = "Value:";
      // 
      // parameterNameTextBox
      // 
      this.parameterNameTextBox.Location = new System.Drawing.Point(4, 20);
      this.parameterNameTextBox.Name = "parameterNameTextBox";
      this.parameterNameTextBox.Size = new System.Drawing.Size(140, 20);
      this.parameterNameTextBox.TabIndex = 2;
      // 
      // parameterValueComboBox
      // 
      this.parameterValueComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.parameterValueComboBox.FormattingEnabled = true;
      this.parameterValueComboBox.Location = new System.Drawing.Point(154, 20);
      this.parameterValueComboBox.Name = "parameterValueComboBox";
      this.parameterValueComboBox.Size = new System.Drawing.Size(232, 21);
      this.parameterValueComboBox.TabIndex = 3;
      // 
      // ParameterEditorControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.parameterValueComboBox);
      this.Controls.Add(this.parameterNameTextBox);
      this.Controls.Add(label2);
      this.Controls.Add(label1);
      this.Name = "ParameterEditorControl";
      this.Size = new System.Drawing.Size(389, 45);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
