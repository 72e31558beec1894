using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Icons;
using ElbeRix.Flow.Designer.Util;

using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Designer.Scripting;

namespace ElbeRix.Flow.Designer.Controls
{
  public class PlaygroundVariableControl : UserControl
  {
    private IContainer components;
    private Button discardButton;
    private PictureBox iconBox;
    private Label nameLabel;

    public PlaygroundVariableControl()
    {
      InitializeComponent();
    }

    protected override void OnLoad(EventArgs e)
    {
      discardButton.Click += (a, b) =>
      {
        Discarded?.Invoke(this, e);
      };
    }
    public event EventHandler Discarded;

    public Value Value { get; private set; }

    public string VariableName
    {
      get { return nameLabel.Text; }
    }

    private ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable _variable;
    public ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable ToVariable()
    {
      return _variable;
    }

    public PlaygroundVariableControl Bind(string name, ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable.VariableType type, Value value)
    {
      nameLabel.Text = name;
      Value = value;
      _variable = value.ToType().Result.ToVariable(name);

      switch (type)
      {
        case Engine.Model.Variables.WorkflowVariable.VariableType.Variable:
          iconBox.Image = ScriptEditorIcons.VariableIcon;
          break;
        case Engine.Model.Variables.WorkflowVariable.VariableType.Record:
          iconBox.Image = ScriptEditorIcons.RecordIcon;
          break;
        case Engine.Model.Variables.WorkflowVariable.VariableType.Table:
          iconBox.Image = ScriptEditorIcons.TableIcon;
          break;
        case Engine.Model.Variables.WorkflowVariable.VariableType.Untyped:
          iconBox.Image = ScriptEditorIcons.UntypedIcon;
          break;
        case Engine.Model.Variables.WorkflowVariable.VariableType.Sequence:
          iconBox.Image = ScriptEditorIcons.SequenceIcon;
          break;
        default:
          iconBox.Image = ScriptEditorIcons.VariableIcon;
          break;
      }

      AutoResize();

      return this;
    }

    private void AutoResize()
    {
      Width = 8 + discardButton.Width + iconBox.Width + nameLabel.Width;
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
      this.discardButton = new Button();
      this.iconBox = new PictureBox();
      this.nameLabel = new Label();
      ((ISupportInitialize)(this.iconBox)).BeginInit();
      this.SuspendLayout();
      // 
      // discardButton
      // 
      this.discardButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.discardButton.FlatAppearance.BorderSize = 0;
      this.discardButton.FlatStyle = FlatStyle.Flat;
      this.discardButton.Image = ElbeRix.Flow.Designer.Properties.Resources.novariable;
      this.discardButton.Location = new Point(101, -1);
      this.discardButton.Name = "discardButton";
      this.discardButton.Size = new Size(22, 22);
      this.discardButton.TabIndex = 0;
      this.discardButton.UseVisualStyleBackColor = true;
      // 
      // iconBox
      // 
      this.iconBox.Location = new Point(0, 0);
      this.iconBox.Name = "iconBox";
      this.iconBox.Size = new Size(22, 22);
      this.iconBox.SizeMode = PictureBoxSizeMode.CenterImage;
      this.iconBox.TabIndex = 1;
      this.iconBox.TabStop = false;
      // 
      // nameLabel
      // 
      this.nameLabel.AutoSize = true;
      this.nameLabel.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.nameLabel.Location = new Point(26, 4);
      this.nameLabel.Name = "nameLabel";
      this.nameLabel.Size = new Size(62, 13);
      this.nameLabel.TabIndex = 2;
      this.nameLabel.Text = "nameLabel";
      // 
      // PlaygroundVariableControl
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.WhiteSmoke;
      this.BorderStyle = BorderStyle.FixedSingle;
      this.Controls.Add(this.nameLabel);
      this.Controls.Add(this.iconBox);
      this.Controls.Add(this.discardButton);
      this.Name = "PlaygroundVariableControl";
      this.Size = new Size(125, 22);
      ((ISupportInitialize)(this.iconBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
