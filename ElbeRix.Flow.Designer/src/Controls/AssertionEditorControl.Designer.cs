using System;
using System.Linq;
using System.Windows.Forms;

using ElbeRix.Controls.Localization;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Translations;

namespace ElbeRix.Flow.Designer.Controls {
	public partial class AssertionEditorControl : UserControl {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox relationCombo;
		private System.Windows.Forms.Label label2;
		private wyDay.Controls.SplitButton addRuleButton;
		private System.Windows.Forms.FlowLayoutPanel panel;
		private System.Windows.Forms.ContextMenuStrip addButtonMenu;
		private System.Windows.Forms.ToolStripMenuItem addRuleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addScriptRuleToolStripMenuItem;
		private System.Windows.Forms.Label label3;
		private ElbeRix.Controls.Localization.LocalizedStringTextBox2 errorMessageEditor;

		public AssertionEditorControl() {
			this.InitializeComponent();

			if (!this.DesignMode) {
				this.relationCombo.Items.AddRange(Enum.GetValues(typeof(Rules.FlowRuleCollection.RuleRelation)).Cast<object>().ToArray());
				this.relationCombo.SelectedIndex = 0;
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.relationCombo = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.addRuleButton = new wyDay.Controls.SplitButton();
			this.addButtonMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addScriptRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panel = new System.Windows.Forms.FlowLayoutPanel();
			this.label3 = new System.Windows.Forms.Label();
			this.errorMessageEditor = new ElbeRix.Controls.Localization.LocalizedStringTextBox2();
			this.addButtonMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(0, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(125, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Show Error Message if:";
			// 
			// relationCombo
			// 
			this.relationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.relationCombo.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.relationCombo.FormattingEnabled = true;
			this.relationCombo.Location = new System.Drawing.Point(131, 6);
			this.relationCombo.Name = "relationCombo";
			this.relationCombo.Size = new System.Drawing.Size(73, 21);
			this.relationCombo.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(210, 9);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(193, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "of the following conditions are met:";
			// 
			// addRuleButton
			// 
			this.addRuleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.addRuleButton.AutoSize = true;
			this.addRuleButton.ContextMenuStrip = this.addButtonMenu;
			this.addRuleButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.addRuleButton.Image = Resources.plus;
			this.addRuleButton.Location = new System.Drawing.Point(502, 4);
			this.addRuleButton.Name = "addRuleButton";
			this.addRuleButton.Size = new System.Drawing.Size(45, 23);
			this.addRuleButton.SplitMenuStrip = this.addButtonMenu;
			this.addRuleButton.TabIndex = 3;
			this.addRuleButton.UseVisualStyleBackColor = true;
			// 
			// addButtonMenu
			// 
			this.addButtonMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addRuleToolStripMenuItem,
            this.addScriptRuleToolStripMenuItem});
			this.addButtonMenu.Name = "addButtonMenu";
			this.addButtonMenu.Size = new System.Drawing.Size(158, 48);
			// 
			// addRuleToolStripMenuItem
			// 
			this.addRuleToolStripMenuItem.Image = Resources.simplerule;
			this.addRuleToolStripMenuItem.Name = "addRuleToolStripMenuItem";
			this.addRuleToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.addRuleToolStripMenuItem.Text = "New Rule";
			this.addRuleToolStripMenuItem.Click += this.addRuleToolStripMenuItem_Click;
			// 
			// addScriptRuleToolStripMenuItem
			// 
			this.addScriptRuleToolStripMenuItem.Image = Resources.script;
			this.addScriptRuleToolStripMenuItem.Name = "addScriptRuleToolStripMenuItem";
			this.addScriptRuleToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.addScriptRuleToolStripMenuItem.Text = "New Script Rule";
			this.addScriptRuleToolStripMenuItem.Click += this.addScriptRuleToolStripMenuItem_Click;
			// 
			// panel
			// 
			this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel.Location = new System.Drawing.Point(0, 35);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(547, 201);
			this.panel.TabIndex = 4;
			this.panel.Resize += new System.EventHandler(this.panel_Resize);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(-3, 242);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(83, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "Error Message:";
			// 
			// errorMessageEditor
			// 
			this.errorMessageEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.errorMessageEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.errorMessageEditor.Location = new System.Drawing.Point(0, 260);
			this.errorMessageEditor.Name = "errorMessageEditor";
			this.errorMessageEditor.Size = new System.Drawing.Size(546, 27);
			this.errorMessageEditor.TabIndex = 7;
			// 
			// AssertionEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.errorMessageEditor);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.addRuleButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.relationCombo);
			this.Controls.Add(this.label1);
			this.Name = "AssertionEditorControl";
			this.Size = new System.Drawing.Size(547, 290);
			this.addButtonMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
