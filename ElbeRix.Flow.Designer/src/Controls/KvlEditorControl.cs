/*
 * Edits a list of title/value pairs, each made of two multi-language strings, as a stack of
 * DoubleMultiLanguageStringEditorControl rows under a Title/Value header. Bind stores the caller's
 * list and languages and lays out the rows. OnLoad puts the first pair into the fixed designer
 * editor, and LayoutAndBindControls keeps one tagged extra row for each later pair. The add and
 * remove buttons change the list in place and relayout, and the current variable space, scoped or
 * not, is kept so new rows get it too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.Localization;

namespace ElbeRix.Flow.Designer.Controls
{
    public class KvlEditorControl : UserControl
    {
        /// <summary>
        /// This is the caller's list itself, not a copy, so the add and remove buttons change the
        /// caller's data directly.
        /// </summary>
        private List<TitleValueLocalizedString> items;
        private string defaultLanguage;
        private IVariableSpace variableSpace;
        private Language[] languages;
        /// <summary>
        /// Non-null only after the scoped SetVariableSpace overload; addButton_Click uses it to
        /// give new rows the same scoped space.
        /// </summary>
        private DesignerVariableUsage scopeVariable;

        private IContainer components = null;
        private Button addButton;
        private Button removeButton;
        private DoubleMultiLanguageStringEditorControl firstMultiLanguageStringEditor;
        private TableLayoutPanel headerTableLayout;
        private Label label2;
        private Label label1;

        public KvlEditorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bind must run before this, because the first pair and the languages are read here. The
        /// fixed editor holds items[0] and is never tagged, so LayoutAndBindControls leaves it
        /// alone.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (items != null && items.Any())
            {
                DesignerLocalizedString firstValue = items[0].Title;
                firstValue.SetLanguages(languages.Select(l => l.Code));
                firstMultiLanguageStringEditor.FirstMultilanguageString = firstValue;

                DesignerLocalizedString secondValue = items[0].Value;
                secondValue.SetLanguages(languages.Select(l => l.Code));
                firstMultiLanguageStringEditor.SecondMultilanguageString = secondValue;
            }

            // The fixed editor is added to Controls before any extra row, so First() returns its
            // own code; if that is null, the default language is used.
            var existingSelectedLanguageCodes = this.Controls.OfType<DoubleMultiLanguageStringEditorControl>().Select(ctrl => ctrl.SelectedLanguageCode)
                .ToList();

            var firstLanguage = existingSelectedLanguageCodes.First();

            if (string.IsNullOrEmpty(firstMultiLanguageStringEditor.SelectedLanguageCode))
            {
                firstMultiLanguageStringEditor.SelectedLanguageCode = firstLanguage ?? defaultLanguage;
            }
        }

        /// <summary>
        /// Example: with the designer's Y of 24 and height of 26, three items put the extra rows at
        /// Y 53 and 82 and set Height to 111 + 5 = 116.
        /// </summary>
        private void LayoutAndBindControls()
        {
            // Languages of the extra rows are captured before any removal, so the row at position
            // n keeps its language across a relayout.
            var existingSelectedLanguageCodes = this.Controls.OfType<DoubleMultiLanguageStringEditorControl>().Select(ctrl => ctrl.SelectedLanguageCode)
                .Skip(1).ToList();

            // Removes one at a time each tagged row whose title is no longer in items, such as the
            // row of a pair just removed.
            while (this.Controls.OfType<DoubleMultiLanguageStringEditorControl>().Any(c1 => c1.Tag != null && items.All(kvp => kvp.Title != c1.FirstMultilanguageString)))
            {
                this.Controls.Remove(this.Controls.OfType<DoubleMultiLanguageStringEditorControl>()
                    .First(c1 => c1.Tag != null && items.All(kvp => kvp.Title != c1.FirstMultilanguageString)));
            }

            var topValue = (firstMultiLanguageStringEditor.Location.Y + firstMultiLanguageStringEditor.Height) + 3;

            var index = 0;
            foreach (var item in items.Skip(1))
            {
                // Reuses the row tagged with this pair or creates a new one, which the Tag set
                // below then links to the pair.
                var control = this.Controls.OfType<DoubleMultiLanguageStringEditorControl>()
                    .FirstOrDefault(c => c.Tag != null && c.Tag.Equals(item)) ?? CreateMultiLanguageStringEditorControl();

                var languageCodes = languages.Select(x => x.Code).ToArray();
                control.FirstMultilanguageString = item.Title;
                control.SecondMultilanguageString = item.Value;
                control.Location = new Point(firstMultiLanguageStringEditor.Location.X, topValue);
                control.Tag = item;
                control.SetLanguages(languageCodes);
                if (existingSelectedLanguageCodes.Count > 0 && existingSelectedLanguageCodes.Count > index)
                {
                    control.SelectedLanguageCode = existingSelectedLanguageCodes[index] ?? defaultLanguage;
                }
                else
                {
                    control.SelectedLanguageCode = defaultLanguage;
                }
                index++;
                topValue += (firstMultiLanguageStringEditor.Height) + 3;
            }

            Height = topValue + 3 + 2;
        }

        /// <summary>
        /// The new row copies the fixed editor's anchor and size, and adding it to Controls lets
        /// the next layout find it through OfType.
        /// </summary>
        private DoubleMultiLanguageStringEditorControl CreateMultiLanguageStringEditorControl()
        {
            var newControl = new DoubleMultiLanguageStringEditorControl();
            newControl.SetVariableSpace(variableSpace);
            newControl.Anchor = firstMultiLanguageStringEditor.Anchor;
            newControl.Size = firstMultiLanguageStringEditor.Size;
            Controls.Add(newControl);
            return newControl;
        }

        public void Bind(List<TitleValueLocalizedString> bindItems, string bindDefaultLanguage, IVariableSpace bindVariableSpace, Language[] bindLanguages)
        {
            variableSpace = bindVariableSpace;
            defaultLanguage = bindDefaultLanguage;
            firstMultiLanguageStringEditor.SetVariableSpace(bindVariableSpace);
            items = bindItems;
            languages = bindLanguages;
            // Remove stays disabled with one pair or none, so the button cannot empty the list.
            removeButton.Enabled = items.Count > 1;
            LayoutAndBindControls();
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            items.Add(new TitleValueLocalizedString { Title = new DesignerLocalizedString(languages), Value = new DesignerLocalizedString(languages) });
            removeButton.Enabled = true;
            LayoutAndBindControls();
            // The layout created the new row with the unscoped space, so the scoped space, when
            // set, is applied again to every row.
            if (scopeVariable != null)
            {
                SetVariableSpace(variableSpace, scopeVariable);
            }
            else
            {
                SetVariableSpace(variableSpace);
            }
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // This handler never drops below one pair; it removes the last pair, and the relayout
            // then removes that pair's row.
            if (items.Count < 2)
            {
                return;
            }

            items.RemoveAt(items.Count - 1);

            if (items.Count == 1)
            {
                removeButton.Enabled = false;
            }

            LayoutAndBindControls();
        }

        internal void SetVariableSpace(IVariableSpace newVariableSpace)
        {
            variableSpace = newVariableSpace;
            foreach (DoubleMultiLanguageStringEditorControl control in this.Controls.OfType<DoubleMultiLanguageStringEditorControl>())
            {
                control.SetVariableSpace(newVariableSpace);
            }
            scopeVariable = null; // stop refreshing scoped variable space
        }

        internal void SetVariableSpace(IVariableSpace newVariableSpace, DesignerVariableUsage source)
        {
            variableSpace = newVariableSpace;
            foreach (DoubleMultiLanguageStringEditorControl control in this.Controls.OfType<DoubleMultiLanguageStringEditorControl>())
            {
                control.SetVariableSpace(newVariableSpace, source);
            }
            scopeVariable = source; // refreshing scoped variable space
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            addButton = new Button();
            removeButton = new Button();
            firstMultiLanguageStringEditor = new DoubleMultiLanguageStringEditorControl();
            headerTableLayout = new TableLayoutPanel();
            label1 = new Label();
            label2 = new Label();
            headerTableLayout.SuspendLayout();
            SuspendLayout();
            // 
            // addButton
            // 
            addButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            addButton.Image = Properties.Resources.plus;
            addButton.Location = new Point(315, 1);
            addButton.Name = "addButton";
            addButton.Size = new Size(25, 23);
            addButton.TabIndex = 1;
            addButton.UseVisualStyleBackColor = true;
            addButton.Click += addButton_Click;
            // 
            // removeButton
            // 
            removeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            removeButton.Image = Properties.Resources.minus;
            removeButton.Location = new Point(346, 1);
            removeButton.Name = "removeButton";
            removeButton.Size = new Size(25, 23);
            removeButton.TabIndex = 2;
            removeButton.UseVisualStyleBackColor = true;
            removeButton.Click += removeButton_Click;
            // 
            // firstMultiLanguageStringEditor
            // 
            firstMultiLanguageStringEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            firstMultiLanguageStringEditor.Location = new Point(3, 24);
            firstMultiLanguageStringEditor.Name = "firstMultiLanguageStringEditor";
            firstMultiLanguageStringEditor.Size = new Size(368, 26);
            firstMultiLanguageStringEditor.TabIndex = 0;
            // 
            // headerTableLayout
            // 
            headerTableLayout.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            headerTableLayout.ColumnCount = 2;
            headerTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            headerTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            headerTableLayout.Controls.Add(label1, 0, 0);
            headerTableLayout.Controls.Add(label2, 1, 0);
            headerTableLayout.Location = new Point(75, 0);
            headerTableLayout.Name = "headerTableLayout";
            headerTableLayout.RowCount = 1;
            headerTableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            headerTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            headerTableLayout.Size = new Size(296, 24);
            headerTableLayout.TabIndex = 3;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Location = new Point(3, 0);
            label1.Name = "label1";
            label1.Size = new Size(142, 24);
            label1.TabIndex = 0;
            label1.Text = "Title";
            label1.TextAlign = ContentAlignment.BottomLeft;
            // 
            // label2
            // 
            label2.AutoEllipsis = true;
            label2.AutoSize = true;
            label2.Dock = DockStyle.Fill;
            label2.Location = new Point(151, 0);
            label2.Name = "label2";
            label2.Size = new Size(142, 24);
            label2.TabIndex = 1;
            label2.Text = "Value";
            label2.TextAlign = ContentAlignment.BottomLeft;
            // 
            // BlurbsEditorControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(removeButton);
            Controls.Add(addButton);
            Controls.Add(firstMultiLanguageStringEditor);
            Controls.Add(headerTableLayout);
            Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Name = "BlurbsEditorControl";
            Size = new Size(374, 50);
            headerTableLayout.ResumeLayout(false);
            headerTableLayout.PerformLayout();
            ResumeLayout(false);
        }
    }
}
