/*
 * Holds a localized string together with a default language code that has to be one of that
 * string's languages, and shows a code editor next to a split button. The constructor sets the
 * string before the code, because the code setter checks against the current string. Setting the
 * string later does not recheck the stored default code. A drop-down is created outside design
 * mode and resizes to the control's width whenever it opens.
 */
using System;
using System.Drawing;

using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.Controls {
	public class AnotherMultilanguageStringEditorControl : UserControl {
		private ToolStripDropDown dropDown;
		private DesignerLocalizedString multilanguageString;
		private string defaultLanguageCode;

		private System.ComponentModel.IContainer components;
		private CodeEditorControl codeEditorControl1;
		private wyDay.Controls.SplitButton splitButton1;

		public AnotherMultilanguageStringEditorControl() {
			this.InitializeComponent();

			if (!this.DesignMode) {
				this.dropDown = new ToolStripDropDown();
				this.dropDown.Opening += this.dropDown_Opening;
				// This assignment has to come first: the DefaultLanguageCode setter reads
				// multilanguageString, which is still null until this line runs.
				this.MultilanguageString = new DesignerLocalizedString(new[]{"en"});
				this.DefaultLanguageCode = "en";
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string DefaultLanguageCode {
			get { return this.defaultLanguageCode; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				// The code must match the LanguageCode of an entry in the current string. A string
				// built from {"en"} accepts "en", while "de" raises ArgumentException.
				if (!multilanguageString.Strings.Any(s => s.LanguageCode == value)) {
					throw new ArgumentException("The given language code is not part of the current MultilanguageString");
				}
				this.defaultLanguageCode = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public DesignerLocalizedString MultilanguageString {
			get { return this.multilanguageString; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				this.multilanguageString = value;
			}
		}

		private void dropDown_Opening(object sender, CancelEventArgs e) {
			// Runs on every opening, so the drop-down follows the control's current width.
			this.dropDown.Width = this.Width;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			WordTokenizer wordTokenizer1 = new WordTokenizer();
			this.codeEditorControl1 = new CodeEditorControl();
			this.splitButton1 = new wyDay.Controls.SplitButton();
			this.SuspendLayout();
			// 
			// codeEditorControl1
			// 
			this.codeEditorControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.codeEditorControl1.Location = new System.Drawing.Point(3, 2);
			this.codeEditorControl1.Name = "codeEditorControl1";
			this.codeEditorControl1.SelectionEnd = 0;
			this.codeEditorControl1.SelectionLength = 0;
			this.codeEditorControl1.SelectionStart = 0;
			this.codeEditorControl1.Size = new System.Drawing.Size(228, 23);
			this.codeEditorControl1.TabIndex = 0;
			this.codeEditorControl1.Tokenizer = wordTokenizer1;
			// 
			// splitButton1
			// 
			this.splitButton1.AutoSize = true;
			this.splitButton1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.splitButton1.Location = new System.Drawing.Point(228, 2);
			this.splitButton1.Name = "splitButton1";
			this.splitButton1.Size = new System.Drawing.Size(44, 23);
			this.splitButton1.TabIndex = 1;
			this.splitButton1.Text = "EN";
			this.splitButton1.UseVisualStyleBackColor = true;
			// 
			// AnotherMultilanguageStringEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitButton1);
			this.Controls.Add(this.codeEditorControl1);
			this.Name = "AnotherMultilanguageStringEditorControl";
			this.Size = new System.Drawing.Size(275, 28);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
