using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Controls.Localization;
using ElbeRix.Flow.Designer.CodeEditor;

namespace ElbeRix.Flow.Designer.Forms
{
	partial class UserStepExitEditorForm
	{
		private IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			WordTokenizer wordTokenizer = new WordTokenizer();
			cancelButton = new Button();
			editButton = new Button();
			okButton = new Button();
			label1 = new Label();
			textEditor = new LocalizedStringTextBox2();
			priorityField = new NumericUpDown();
			label2 = new Label();
			label3 = new Label();
			conditionEditor = new CodeEditorControl();
			defaultExitCheckBox = new CheckBox();
			alwaysEnabledCheckbox = new CheckBox();
			((ISupportInitialize)priorityField).BeginInit();
			SuspendLayout();
			// 
			// cancelButton
			// 
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			cancelButton.Location = new Point(328, 279);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new Size(75, 23);
			cancelButton.TabIndex = 1;
			cancelButton.Text = "Cancel";
			cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			okButton.DialogResult = DialogResult.OK;
			okButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			okButton.Location = new Point(247, 279);
			okButton.Name = "okButton";
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 2;
			okButton.Text = "OK";
			okButton.UseVisualStyleBackColor = true;
			// 
			// editButton
			// 
			editButton.DialogResult = DialogResult.Retry;
			editButton.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			editButton.Location = new Point(247, 279);
			editButton.Name = "editButton";
			editButton.Size = new Size(75, 23);
			editButton.TabIndex = 2;
			editButton.Text = "Edit";
			editButton.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			label1.Location = new Point(12, 17);
			label1.Name = "label1";
			label1.Size = new Size(26, 13);
			label1.TabIndex = 3;
			label1.Text = "Text";
			// 
			// textEditor
			// 
			textEditor.BorderStyle = BorderStyle.FixedSingle;
			textEditor.Location = new Point(15, 38);
			textEditor.Name = "textEditor";
			textEditor.Size = new Size(388, 27);
			textEditor.TabIndex = 4;
			// 
			// priorityField
			// 
			priorityField.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			priorityField.Location = new Point(15, 163);
			priorityField.Name = "priorityField";
			priorityField.Size = new Size(95, 22);
			priorityField.TabIndex = 5;
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			label2.Location = new Point(12, 144);
			label2.Name = "label2";
			label2.Size = new Size(43, 13);
			label2.TabIndex = 6;
			label2.Text = "Priority";
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			label3.Location = new Point(12, 86);
			label3.Name = "label3";
			label3.Size = new Size(63, 13);
			label3.TabIndex = 7;
			label3.Text = "Available If";
			// 
			// conditionEditor
			// 
			conditionEditor.Font = new Font("Microsoft Sans Serif", 10F);
			conditionEditor.IsEditable = true;
			conditionEditor.Location = new Point(15, 106);
			conditionEditor.Multiline = false;
			conditionEditor.Name = "conditionEditor";
			conditionEditor.QuickTokenizer = null;
			conditionEditor.SelectionEnd = 0;
			conditionEditor.SelectionLength = 0;
			conditionEditor.SelectionStart = 0;
			conditionEditor.Size = new Size(388, 23);
			conditionEditor.TabIndex = 8;
			conditionEditor.Tokenizer = wordTokenizer;
			conditionEditor.WrapText = false;
			// 
			// defaultExitCheckBox
			// 
			defaultExitCheckBox.AutoSize = true;
			defaultExitCheckBox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			defaultExitCheckBox.Location = new Point(15, 210);
			defaultExitCheckBox.Name = "defaultExitCheckBox";
			defaultExitCheckBox.Size = new Size(64, 17);
			defaultExitCheckBox.TabIndex = 9;
			defaultExitCheckBox.Text = "Default";
			defaultExitCheckBox.UseVisualStyleBackColor = true;
			// 
			// alwaysEnabledCheckbox
			// 
			alwaysEnabledCheckbox.AutoSize = true;
			alwaysEnabledCheckbox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			alwaysEnabledCheckbox.Location = new Point(15, 244);
			alwaysEnabledCheckbox.Name = "alwaysEnabledCheckbox";
			alwaysEnabledCheckbox.Size = new Size(106, 17);
			alwaysEnabledCheckbox.TabIndex = 10;
			alwaysEnabledCheckbox.Text = "Always Enabled";
			alwaysEnabledCheckbox.UseVisualStyleBackColor = true;
			// 
			// UserStepExitEditorForm
			// 
			AcceptButton = okButton;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			ClientSize = new Size(416, 329);
			Controls.Add(alwaysEnabledCheckbox);
			Controls.Add(defaultExitCheckBox);
			Controls.Add(conditionEditor);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(priorityField);
			Controls.Add(textEditor);
			Controls.Add(label1);
			Controls.Add(editButton);
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "UserStepExitEditorForm";
			ShowIcon = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Edit Exit";
			FormClosing += UserStepExitEditorForm_OnClosing;
			Load += UserStepExitEditorForm_OnLoad;
			((ISupportInitialize)priorityField).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		private Button cancelButton;
		private Button editButton;
		private Button okButton;
		private Label label1;
		private LocalizedStringTextBox2 textEditor;
		private NumericUpDown priorityField;
		private Label label2;
		private Label label3;
		private CodeEditorControl conditionEditor;
		private CheckBox defaultExitCheckBox;
		private CheckBox alwaysEnabledCheckbox;
	}
}
