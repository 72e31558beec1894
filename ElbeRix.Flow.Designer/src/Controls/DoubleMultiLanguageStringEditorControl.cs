/*
 * Edits two localized strings side by side, one language at a time: a shared drop-down picks the
 * language, and each of two single-line template editors shows that language's text for its own
 * string. Assigning either string property rebuilds the drop-down, which only fills when both
 * strings are set and have the same number of entries, and preselects the user's primary language.
 * Picking a language loads both editors. Typing in an editor writes the text back into its string
 * under the selected code and raises the matching changed event.
 */
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Icons;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    public class DoubleMultiLanguageStringEditorControl : UserControl
    {
        /// <summary>
        /// Held by reference: editor changes are written straight into these objects rather than
        /// into copies.
        /// </summary>
        private DesignerLocalizedString firstMultilanguageString;
        private DesignerLocalizedString secondMultilanguageString;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox languageSelectorCombo;
        private ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl firstStringEditor;
        private PictureBox pictureBox;
        private ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl secondStringEditor;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

        public DoubleMultiLanguageStringEditorControl()
        {
            this.InitializeComponent();
            this.SetVariableSpace(WorkflowVariableCollection.Empty());
            this.pictureBox.Image = ScriptEditorIcons.FlowScriptIcon;
            // Both editors share one handler that auto-closes braces.
            this.firstStringEditor.TextInserted += new System.EventHandler<ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl.TextInsertedEventArgs>(this.CodeEditorOnTextInserted);
            this.secondStringEditor.TextInserted += new System.EventHandler<ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl.TextInsertedEventArgs>(this.CodeEditorOnTextInserted);
            // Writes back only while a string is assigned and a language is selected, so text
            // typed with an empty drop-down is not stored.
            firstStringEditor.TextChanged += (_, e) =>
            {
                if (firstMultilanguageString != null && SelectedLanguageCode != null)
                {
                    this.firstMultilanguageString[SelectedLanguageCode] = this.firstStringEditor.Text;
                    OnFirstMultilanguageStringChanged(SelectedLanguageCode, this.firstStringEditor.Text);
                }
            };
            secondStringEditor.TextChanged += (_, e) =>
            {
                if (secondMultilanguageString != null && SelectedLanguageCode != null)
                {
                    this.secondMultilanguageString[SelectedLanguageCode] = this.secondStringEditor.Text;
                    OnSecondMultilanguageStringChanged(SelectedLanguageCode, this.secondStringEditor.Text);
                }
            };
        }

        /// <summary>
        /// When "{" is typed, inserts "}" and steps the caret back one, so "Hi {" becomes "Hi {}"
        /// with the caret between the braces.
        /// </summary>
        private void CodeEditorOnTextInserted(object sender, ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl.TextInsertedEventArgs e)
        {
            if (!(sender is ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl editor))
            {
                // The handler is attached only to the two editors, so any other sender is treated
                // as a programming error.
                throw new InvalidOperationException("WHO IS THE SENDER IF NOT CODE EDITOR CONTROL?");
            }
            if (e.Text == "{")
            {
                editor.Insert("}");
                editor.SelectionStart--;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DesignerLocalizedString FirstMultilanguageString
        {
            get { return firstMultilanguageString; }
            // A non-null value does not fill the editor here; text arrives through the drop-down
            // selection made in UpdateLanguages.
            set 
            { 
                firstMultilanguageString = value;
                this.UpdateLanguages();
                if (firstMultilanguageString == null)
                {
                    firstStringEditor.Text = "";
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DesignerLocalizedString SecondMultilanguageString
        {
            get { return secondMultilanguageString; }
            set 
            { 
                secondMultilanguageString = value;
                this.UpdateLanguages();
                if (secondMultilanguageString == null)
                {
                    secondStringEditor.Text = "";
                }
            }
        }

        /// <summary>
        /// Clearing the items resets the selection to -1, which the selection handler ignores.
        /// Entries come from the second string, so positions in the drop-down are used as positions
        /// in both lists; the count check keeps that index in range for the first list.
        /// </summary>
        private void UpdateLanguages()
        {
            this.languageSelectorCombo.Items.Clear();
            if(this.secondMultilanguageString is null) return;
            if(this.firstMultilanguageString is null) return;
            if(this.firstMultilanguageString.Strings.Count != this.secondMultilanguageString.Strings.Count) return;
            foreach (var ls in this.secondMultilanguageString.Strings)
            {
                this.languageSelectorCombo.Items.Add(ls);
            }
            if(!this.secondMultilanguageString.Strings.Any()) return;

            // If the primary language is missing, IndexOf yields -1 and the drop-down is left with
            // no selection.
            var index = this.secondMultilanguageString.Strings.Select(s => s.LanguageCode).ToList().IndexOf(UserSettings.Instance.PrimaryLanguageCode);
            this.languageSelectorCombo.SelectedIndex = index;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string SelectedLanguageCode
        {
            get
            {
                if (this.languageSelectorCombo.SelectedIndex == -1) return null;
                return ((DesignerLocalizedString.LanguageString)this.languageSelectorCombo.SelectedItem).LanguageCode;
            }
            set
            {
                // An unknown code matches nothing, so SelectedItem becomes null and the selection
                // is cleared.
                this.languageSelectorCombo.SelectedItem = this.languageSelectorCombo.Items.Cast<DesignerLocalizedString.LanguageString>().FirstOrDefault(l => l.LanguageCode == value);
            }
        }
            
        /// <summary>
        /// Replaces the plain word tokenizers set in InitializeComponent with template tokenizers
        /// over the given variables, with no usage source; the constructor calls it with an empty
        /// collection.
        /// </summary>
        public void SetVariableSpace(IVariableSpace variableSpace)
        {
            this.firstStringEditor.Tokenizer = new TemplateStringTokenizer(variableSpace, null, EmptyEnvironment<IModule<Symbol>>.Instance);
            this.secondStringEditor.Tokenizer = new TemplateStringTokenizer(variableSpace, null, EmptyEnvironment<IModule<Symbol>>.Instance);
        }

        private void languageSelectorCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the -1 raised when items are cleared or an unknown code is chosen.
            if (this.languageSelectorCombo.SelectedIndex == -1) return;
            // The same index reads both lists, relying on the equal counts checked in
            // UpdateLanguages; a null entry shows as empty text.
            this.firstStringEditor.Text = this.firstMultilanguageString.Strings[this.languageSelectorCombo.SelectedIndex]?.Text ?? string.Empty;
            this.secondStringEditor.Text = this.secondMultilanguageString.Strings[this.languageSelectorCombo.SelectedIndex]?.Text ?? string.Empty;
        }

        /// <summary>
        /// Same as the public overload but passes a usage source to each tokenizer.
        /// </summary>
        internal void SetVariableSpace(IVariableSpace variableSpace, DesignerVariableUsage source)
        {
            this.firstStringEditor.Tokenizer = new TemplateStringTokenizer(variableSpace, source, EmptyEnvironment<IModule<Symbol>>.Instance);
            this.secondStringEditor.Tokenizer = new TemplateStringTokenizer(variableSpace, source, EmptyEnvironment<IModule<Symbol>>.Instance);
        }

        /// <summary>
        /// Raised only from editor text changes, not when a string property is assigned.
        /// </summary>
        public event EventHandler<MultilanguageStringChangedEventArgs> FirstMultilanguageStringChanged;
        public event EventHandler<MultilanguageStringChangedEventArgs> SecondMultilanguageStringChanged;

        private void OnFirstMultilanguageStringChanged(string languageCode, string newValue)
        {
            this.FirstMultilanguageStringChanged?.Invoke(this, new MultilanguageStringChangedEventArgs()
            {
                LanguageCode = languageCode,
                NewValue = newValue
            });
        }

        private void OnSecondMultilanguageStringChanged(string languageCode, string newValue)
        {
            this.SecondMultilanguageStringChanged?.Invoke(this, new MultilanguageStringChangedEventArgs()
            {
                LanguageCode = languageCode,
                NewValue = newValue
            });
        }

        /// <summary>
        /// Applies the language list to both strings, then rebuilds the drop-down so it reflects
        /// the new entries.
        /// </summary>
        public void SetLanguages(string[] languages)
        {
            this.firstMultilanguageString.SetLanguages(languages);
            this.secondMultilanguageString.SetLanguages(languages);
            this.UpdateLanguages();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the language drop-down at the left, a 16x16 icon next to it, and a two-column
        /// table splitting the remaining width evenly between the two editors.
        /// </summary>
        private void InitializeComponent()
        {
            this.languageSelectorCombo = new System.Windows.Forms.ComboBox();
            this.firstStringEditor = new ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl();
            this.firstStringEditor.Tokenizer = new ElbeRix.Flow.Designer.CodeEditor.WordTokenizer();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.secondStringEditor = new ElbeRix.Flow.Designer.CodeEditor.CodeEditorControl();
            this.secondStringEditor.Tokenizer = new ElbeRix.Flow.Designer.CodeEditor.WordTokenizer();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // languageSelectorCombo
            // 
            this.languageSelectorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.languageSelectorCombo.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.languageSelectorCombo.FormattingEnabled = true;
            this.languageSelectorCombo.Location = new System.Drawing.Point(0, 1);
            this.languageSelectorCombo.Name = "languageSelectorCombo";
            this.languageSelectorCombo.Size = new System.Drawing.Size(44, 21);
            this.languageSelectorCombo.TabIndex = 1;
            this.languageSelectorCombo.SelectedIndexChanged += new System.EventHandler(this.languageSelectorCombo_SelectedIndexChanged);
            // 
            // firstStringEditor
            // 
            this.firstStringEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.firstStringEditor.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.firstStringEditor.Location = new System.Drawing.Point(1, 1);
            this.firstStringEditor.Margin = new System.Windows.Forms.Padding(1);
            this.firstStringEditor.Multiline = false;
            this.firstStringEditor.Name = "firstStringEditor";
            this.firstStringEditor.SelectionEnd = 0;
            this.firstStringEditor.SelectionLength = 0;
            this.firstStringEditor.SelectionStart = 0;
            this.firstStringEditor.Size = new System.Drawing.Size(270, 21);
            this.firstStringEditor.TabIndex = 2;
            this.firstStringEditor.WrapText = false;
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(49, 4);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(16, 16);
            this.pictureBox.TabIndex = 3;
            this.pictureBox.TabStop = false;
            // 
            // secondStringEditor
            // 
            this.secondStringEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.secondStringEditor.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.secondStringEditor.Location = new System.Drawing.Point(273, 1);
            this.secondStringEditor.Margin = new System.Windows.Forms.Padding(1);
            this.secondStringEditor.Multiline = false;
            this.secondStringEditor.Name = "secondStringEditor";
            this.secondStringEditor.SelectionEnd = 0;
            this.secondStringEditor.SelectionLength = 0;
            this.secondStringEditor.SelectionStart = 0;
            this.secondStringEditor.Size = new System.Drawing.Size(270, 21);
            this.secondStringEditor.TabIndex = 3;
            this.secondStringEditor.WrapText = false;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.firstStringEditor, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.secondStringEditor, 1, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(71, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(544, 23);
            this.tableLayoutPanel.TabIndex = 5;
            // 
            // DoubleMultiLanguageStringEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.languageSelectorCombo);
            this.Name = "DoubleMultiLanguageStringEditorControl";
            this.Size = new System.Drawing.Size(615, 23);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Carries the language code that was edited and the editor's full text for it.
        /// </summary>
        public class MultilanguageStringChangedEventArgs : EventArgs
        {
            public string NewValue { get; set; }
            public string LanguageCode { get; set; }
        }
    }
}
