/*
 * Edits an ordered list of title/value blurbs, showing one DoubleMultiLanguageStringEditorControl
 * per item, stacked under a header row. Buttons append an item, drop the last one, and move the
 * selected item up or down. Bind stores the caller's list and languages, and every later edit
 * changes that list and then calls LayoutAndBindControls. That method trims or creates editors
 * until there is one per item, rebinds them in order and resizes the control. The selection is an
 * index into the editors that is updated whenever an editor gets focus, and the up and down
 * buttons act on it.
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
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Localization;

namespace ElbeRix.Flow.Designer.Controls
{
    public partial class BlurbsEditorControl : UserControl
    {
        #region "Private"
        /// <summary>
        /// Held by reference from Bind, so adding, removing and swapping here change the caller's
        /// list directly.
        /// </summary>
        List<SubTaskItemBlurb> items;
        private string defaultLanguage;
        private IVariableSpace variableSpace;
        Language[] languages;
        private DesignerVariableUsage scopeVariable;

        /// <summary>
        /// Rebuilt from Controls on each access, in Controls order. The designer's first editor is
        /// index 0 and created editors follow, so after LayoutAndBindControls editor i shows
        /// items[i].
        /// </summary>
        private List<DoubleMultiLanguageStringEditorControl> BlurbEditors => this.Controls.OfType<DoubleMultiLanguageStringEditorControl>().ToList();
        /// <summary>
        /// Null when the stored index is outside the current editors.
        /// </summary>
        private DoubleMultiLanguageStringEditorControl SelectedBlurbEditorOrNull => this.BlurbEditors.ElementAtOrDefault(this.SelectedBlurbIndex);
        int SelectedBlurbIndex { get; set; }
        #endregion

        public BlurbsEditorControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The variable collection is stored as the shared variable space so that editors created
        /// later get it too. UpdateButtons and LayoutAndBindControls both read items, so they must
        /// run after it is set.
        /// </summary>
        public void Bind(List<SubTaskItemBlurb> bindItems, string bindDefaultLanguage, Engine.Model.Variables.WorkflowVariableCollection bindVariableSpace, Language[] bindLanguages)
        {
            this.variableSpace = bindVariableSpace;
            this.defaultLanguage = bindDefaultLanguage;
            this.firstMultiLanguageStringEditor.SetVariableSpace(bindVariableSpace);
            this.items = bindItems;
            this.languages = bindLanguages;
            this.UpdateButtons();
            this.LayoutAndBindControls();
        }

        /// <summary>
        /// Only the designer's first editor is wired here; editors created later get their language
        /// and Enter handler in CreateMultiLanguageStringEditorControl.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            this.firstMultiLanguageStringEditor.SelectedLanguageCode = this.defaultLanguage;
            this.firstMultiLanguageStringEditor.Enter += (object sender, System.EventArgs arg) => this.BlurbEditorEnter(sender);
            this.SelectedBlurbIndex = 0;
        }

        /// <summary>
        /// Notifies all child controls about the given variables.
        /// </summary>
        /// <param name="newVariableSpace">A new variable space provided by the workflow designer
        /// to host the blurbs</param>
        /// <param name="source">variable usage scope, which should be used for code editor auto-completion.</param>
        internal void SetVariableSpace(IVariableSpace newVariableSpace, DesignerVariableUsage source = null)
        {
            this.variableSpace = newVariableSpace;
            foreach (DoubleMultiLanguageStringEditorControl singleEditor in this.BlurbEditors)
            {
                singleEditor.SetVariableSpace(newVariableSpace, source);
            };

            this.scopeVariable = source;
        }

        /// <summary>
        /// Highlights the entered editor only when there are two or more, so a single editor stays
        /// transparent, and records the editor's position as the selection. A null or non-editor
        /// sender leaves both colors and selection unchanged.
        /// </summary>
        private void BlurbEditorEnter(object sender)
        {
            if (!(sender is DoubleMultiLanguageStringEditorControl senderAsEditor))
            {
                return;
            }

            foreach (DoubleMultiLanguageStringEditorControl editor in this.BlurbEditors)
            {
                editor.BackColor = (this.BlurbEditors.Count > 1 && editor.Equals(senderAsEditor)) ? System.Drawing.SystemColors.ControlLight : System.Drawing.Color.Transparent;
            }

            this.SelectedBlurbIndex = this.BlurbEditors.IndexOf(senderAsEditor);
        }

        private void LayoutAndBindControls()
        {
            // Drops surplus editors from the end; BlurbEditors is re-read on each pass, so every
            // removal lowers the count the condition sees.
            while (this.BlurbEditors.Count > this.items.Count)
            {
                this.Controls.Remove(this.BlurbEditors[this.BlurbEditors.Count - 1]);
            }
            var nextY = firstMultiLanguageStringEditor.Location.Y;
            for (var i = 0; i < this.items.Count; i++)
            {
                SubTaskItemBlurb item = this.items[i];

                // Existing editors are reused by position; a new one is created and added only
                // when items outnumber editors.
                DoubleMultiLanguageStringEditorControl blurbEditor = i < this.BlurbEditors.Count
                    ? this.BlurbEditors[i]
                    : this.CreateMultiLanguageStringEditorControl();

                blurbEditor.FirstMultilanguageString = item.Title;
                blurbEditor.SecondMultilanguageString = item.Value;
                blurbEditor.Location = new Point(this.firstMultiLanguageStringEditor.Location.X, nextY);
                // Each row is the first editor's height plus a 3-pixel gap. With the designer's
                // 26-pixel editor at Y 44, two items get rows at 44 and 73 and leave nextY at 102.
                nextY += this.firstMultiLanguageStringEditor.Height + 3;
            }

            // Reapplies the highlight after rebinding; if the stored index now lies past the last
            // editor, the null result is ignored.
            this.BlurbEditorEnter(this.SelectedBlurbEditorOrNull);

            // Adds padding below the last row; in the two-item example above, the control becomes
            // 107 pixels tall.
            this.Height = nextY + 3 + 2;
        }

        private DoubleMultiLanguageStringEditorControl CreateMultiLanguageStringEditorControl()
        {
            DoubleMultiLanguageStringEditorControl editor = new DoubleMultiLanguageStringEditorControl();
            editor.SetVariableSpace(this.variableSpace);
            editor.Anchor = this.firstMultiLanguageStringEditor.Anchor;
            editor.Size = this.firstMultiLanguageStringEditor.Size;
            editor.SelectedLanguageCode = this.defaultLanguage;
            editor.Enter += (object sender, System.EventArgs arg) => this.BlurbEditorEnter(sender);
            this.Controls.Add(editor);

            return editor;
        }

        private void addButton_Click(object sender, System.EventArgs e)
        {
            AddEmptyItem();
            this.UpdateButtons();
            this.LayoutAndBindControls();
            // New editors get only the variable space when created, so this pushes the stored
            // scope source to all editors, including the one just added.
            this.SetVariableSpace(this.variableSpace, this.scopeVariable);
        }

        private void removeButton_Click(object sender, System.EventArgs e)
        {
            if (this.items.Count < 1)
            {
                return;
            }

            // Only the last item is removed, not the selected one.
            this.items.RemoveAt(this.items.Count - 1);

            if (this.items.Count == 0)
            {
                // An empty list gets one blank item back, so at least one row remains after a
                // removal.
                this.AddEmptyItem();
            }

            this.UpdateButtons();
            this.LayoutAndBindControls();
        }

        private void AddEmptyItem()
        {
            this.items.Add(new SubTaskItemBlurb() { Title = new DesignerLocalizedString(this.languages), Value = new DesignerLocalizedString(this.languages) });
        }

        private void UpdateButtons()
        {
            // Reordering is offered only with two or more items.
            this.upButton.Visible = this.downButton.Visible = this.items.Count > 1;

            this.removeButton.Enabled = this.items.Count > 0;
        }

        private void UpButton_Click(object sender, System.EventArgs e)
        {
            // Swaps the selected item with the one above it; when Swap returns false, nothing else
            // changes.
            if (!this.items.Swap(this.SelectedBlurbIndex - 1, this.SelectedBlurbIndex))
            {
                return;
            }

            // The selection follows the moved item, and focusing its editor re-enters
            // BlurbEditorEnter to move the highlight.
            this.SelectedBlurbIndex--;
            this.LayoutAndBindControls();
            this.SelectedBlurbEditorOrNull?.Focus();
        }

        private void DownButton_Click(object sender, System.EventArgs e)
        {
            // Same as moving up, but swaps with the item below and raises the index.
            if (!this.items.Swap(this.SelectedBlurbIndex + 1, this.SelectedBlurbIndex))
            {
                return;
            }

            this.SelectedBlurbIndex++;
            this.LayoutAndBindControls();
            this.SelectedBlurbEditorOrNull?.Focus();
        }
    }
}
