using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Util;
using wyDay.Controls;

namespace ElbeRix.Flow.Designer.Controls
{
  public class PublicVariableRowControl : UserControl
  {
    private static readonly Image textImage = ElbeRix.Resource.Properties.NcResources.literalvalue;
    private static readonly Image numberImage = ElbeRix.Resource.Properties.NcResources.number;

    SharedValueType valueType;

    private IContainer components;
    private ElbeRix.Controls.Variable.VariableNameTextBox nameTextBox;
    private Button deleteButton;
    private ElbeRix.Controls.Localization.LocalizedStringTextBox titleEditor;
    private ElbeRix.Controls.DottedLineControl dottedLineControl1;
    private SplitButton typeSelectionButton;
    private ElbeRix.Controls.DottedLineControl dottedLineControl2;

    public PublicVariableRowControl()
    {
      InitializeComponent();

      nameTextBox.TextChanged += new System.EventHandler(nameTextBox_TextChanged);

      typeSelectionButton.SplitMenuStrip = new ContextMenuStrip();

      var textItem = new ToolStripMenuItem { Image = textImage, Text = "Text" };
      textItem.Click += TextItem_Click;

      typeSelectionButton.SplitMenuStrip.Items.Add(textItem);

      var numberItem = new ToolStripMenuItem { Image = numberImage, Text = "Number" };
      numberItem.Click += NumberItem_Click;

      typeSelectionButton.SplitMenuStrip.Items.Add(numberItem);

      SetValueType(SharedValueType.Text);
    }

    private void NumberItem_Click(object sender, EventArgs e)
    {
      SetValueType(SharedValueType.Number);
    }

    private void TextItem_Click(object sender, EventArgs e)
    {
      SetValueType(SharedValueType.Text);
    }

    public void Bind(SharedPublicPropertyDescription property, IEnumerable<string> languageCodes, string defaultLanguageCode, bool canChangeVariableNameAndType)
    {
      nameTextBox.Text = property.VariableName;
      titleEditor.BindTwoWay(languageCodes, new DesignerLocalizedString(property.DisplayName), (ElbeRix.Flow.Engine.Model.Variables.IVariableSpace)null, global::Engine.Scripting2.EmptyEnvironment<global::Engine.Scripting2.IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance, defaultLanguageCode, false);
      SetValueType(property.ValueType);

      typeSelectionButton.Enabled = canChangeVariableNameAndType;
      nameTextBox.Enabled = canChangeVariableNameAndType;
    }

    private void SetValueType(SharedValueType type)
    {
      typeSelectionButton.Image = type == SharedValueType.Text ? textImage : numberImage;
      valueType = type;
    }

    public SharedPublicPropertyDescription PublicPropertyDescription
    {
      get
      {
        return new SharedPublicPropertyDescription
        {
          DisplayName = titleEditor.Value.ToSharedMultilanguageString(),
          VariableName = nameTextBox.Text,
          ValueType = valueType
        };
      }
    }

    private void nameTextBox_TextChanged(object sender, EventArgs e)
    {
      AcceptableChanged?.Invoke(this, new EventArgs());
    }

    public event EventHandler DeleteClick;
    private void deleteButton_Click(object sender, EventArgs e)
    {
      this.Parent.Controls.Remove(this);

      DeleteClick?.Invoke(this, new EventArgs());
    }

    public event EventHandler AcceptableChanged;

    public bool IsAcceptable
    {
      get
      {
        return nameTextBox.TextLength > 0 && ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable.IsValidName(nameTextBox.Text);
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
      this.nameTextBox = new ElbeRix.Controls.Variable.VariableNameTextBox();
      this.deleteButton = new Button();
      this.titleEditor = new ElbeRix.Controls.Localization.LocalizedStringTextBox();
      this.dottedLineControl1 = new ElbeRix.Controls.DottedLineControl();
      this.typeSelectionButton = new SplitButton();
      this.dottedLineControl2 = new ElbeRix.Controls.DottedLineControl();
      this.SuspendLayout();
      // 
      // nameTextBox
      // 
      this.nameTextBox.BackColor = Color.White;
      this.nameTextBox.Concealed = false;
      this.nameTextBox.HasBorder = false;
      this.nameTextBox.Location = new Point(57, 6);
      this.nameTextBox.Name = "nameTextBox";
      this.nameTextBox.Size = new Size(179, 22);
      this.nameTextBox.TabIndex = 1;
      this.nameTextBox.VariableType = ElbeRix.Flow.Engine.Model.Variables.WorkflowVariable.VariableType.Variable;
      // 
      // deleteButton
      // 
      this.deleteButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.deleteButton.Image = ElbeRix.Flow.Designer.Properties.Resources.minus;
      this.deleteButton.Location = new Point(514, 7);
      this.deleteButton.Name = "deleteButton";
      this.deleteButton.Size = new Size(24, 23);
      this.deleteButton.TabIndex = 2;
      this.deleteButton.UseVisualStyleBackColor = true;
      this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
      // 
      // titleEditor
      // 
      this.titleEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.titleEditor.Location = new Point(246, 4);
      this.titleEditor.Name = "titleEditor";
      this.titleEditor.Size = new Size(262, 27);
      this.titleEditor.TabIndex = 3;
      // 
      // dottedLineControl1
      // 
      this.dottedLineControl1.Location = new Point(236, 4);
      this.dottedLineControl1.Name = "dottedLineControl1";
      this.dottedLineControl1.Size = new Size(10, 26);
      this.dottedLineControl1.TabIndex = 4;
      this.dottedLineControl1.Text = "dottedLineControl1";
      // 
      // typeSelectionButton
      // 
      this.typeSelectionButton.FlatAppearance.BorderSize = 0;
      this.typeSelectionButton.FlatStyle = FlatStyle.Flat;
      this.typeSelectionButton.Location = new Point(5, 5);
      this.typeSelectionButton.Name = "typeSelectionButton";
      this.typeSelectionButton.Size = new Size(28, 23);
      this.typeSelectionButton.TabIndex = 5;
      this.typeSelectionButton.UseVisualStyleBackColor = true;
      // 
      // dottedLineControl2
      // 
      this.dottedLineControl2.Location = new Point(45, 4);
      this.dottedLineControl2.Name = "dottedLineControl2";
      this.dottedLineControl2.Size = new Size(10, 26);
      this.dottedLineControl2.TabIndex = 6;
      this.dottedLineControl2.Text = "dottedLineControl2";
      // 
      // PublicVariableRowControl
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.Controls.Add(this.dottedLineControl2);
      this.Controls.Add(this.typeSelectionButton);
      this.Controls.Add(this.dottedLineControl1);
      this.Controls.Add(this.titleEditor);
      this.Controls.Add(this.deleteButton);
      this.Controls.Add(this.nameTextBox);
      this.Name = "PublicVariableRowControl";
      this.Size = new Size(542, 34);
      this.ResumeLayout(false);
    }
  }
}
