namespace ElbeRix.Flow.Designer.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using global::Engine.Scripting2;
    using global::Engine.Scripting2.Typing;
    using ElbeRix.Flow.Designer.Properties;
    using ElbeRix.Flow.Designer.Util;
    using ElbeRix.Flow.Engine.Model.Variables;
    using ElbeRix.Framework.Localization;

    public partial class ExpandableMultiLanguageStringEditorControl : UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// The items.
        /// </summary>
        private List<DesignerLocalizedString> items;

        /// <summary>
        /// The default language.
        /// </summary>
        private string defaultLanguage;

        /// <summary>
        /// The variable space.
        /// </summary>
        private IVariableSpace variableSpace;

        /// <summary>
        /// The languages.
        /// </summary>
        private Language[] languages;

        public ExpandableMultiLanguageStringEditorControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The first editor is bound to items[0] only here, because LayoutAndBindControls starts at
        /// index 1. The list must therefore be bound before the control loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.firstMultiLanguageStringEditor.SelectedLanguageCode = this.defaultLanguage;

            if (this.items != null && this.items.Any())
            {
                this.firstMultiLanguageStringEditor.MultilanguageString = this.items[0];
            }
        }

        /// <summary>
        /// This requires a non-empty items list and non-null languages. Extra editors are matched
        /// to their items through Tag. The first editor has no Tag, so it is never removed.
        /// </summary>
        private void LayoutAndBindControls()
        {
            // First remove all extra controls that are no longer needed and do
            // not have a initial language (and hence should be part of it).
            while (this.Controls.OfType<MultiLanguageStringEditorControl>().Any(
                c => c.Tag != null && !this.items.Contains(c.Tag)))
            {
                // The removal query is run again on every pass so that Controls is not modified
                // while it is being enumerated.
                this.Controls.Remove(this.Controls.OfType<MultiLanguageStringEditorControl>().First(
                    c => c.Tag != null && !this.items.Contains(c.Tag)));
            }

            // Setup tracking of next position for optional controls.
            int marginTop = this.firstMultiLanguageStringEditor.Location.Y;
            // The gap between editors equals the first editor's top offset. With top 1 and height
            // 23, the second editor is placed at 25 and the third at 49.
            int nextTop = this.firstMultiLanguageStringEditor.Location.Y + this.firstMultiLanguageStringEditor.Height +
                          marginTop;

            // Always bind the first control to the languages so we'll already have at least one to work with.
            this.items[0].SetLanguages(this.languages.Select(l => l.Code));

            // Then work our way through all the rest...
            foreach (DesignerLocalizedString item in this.items.Skip(1))
            {
                // See if there is an item existing to be reused.
                MultiLanguageStringEditorControl itemControl =
                    this.Controls.OfType<MultiLanguageStringEditorControl>().FirstOrDefault(
                        c => c.Tag != null && c.Tag.Equals(item));

                // Reusing an existing editor keeps it in place when only the list length changes.
                if (itemControl == null)
                {
                    // Create a new item control as we didn't find one to reuse.
                    itemControl = this.CreateMultiLanguageStringEditorControl();
                }

                // Make sure we're setup with the correct languages.
                item.SetLanguages(this.languages.Select(l => l.Code));

                // Bind the control to the model and position it appropriately.
                itemControl.MultilanguageString = item;
                itemControl.Location = new Point(this.firstMultiLanguageStringEditor.Location.X, nextTop);
                itemControl.Tag = item;
                nextTop += this.firstMultiLanguageStringEditor.Height + marginTop;
            }

            // The height is one gap plus two pixels below the last editor. With one item that is
            // 25 + 3 = 28, and with three items it is 49 + 3 = 52.
            this.Height = nextTop + marginTop + 2;
        }

        private MultiLanguageStringEditorControl CreateMultiLanguageStringEditorControl()
        {
            var editor = new MultiLanguageStringEditorControl();
            editor.SetVariableSpace(this.variableSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
            editor.Anchor = this.firstMultiLanguageStringEditor.Anchor;
            editor.Size = this.firstMultiLanguageStringEditor.Size;
            editor.SelectedLanguageCode = this.defaultLanguage;
            this.Controls.Add(editor);
            return editor;
        }

        /// <summary>
        /// The list is held by reference, so Add and Remove change the caller's list. Remove is
        /// enabled only when there are two or more items.
        /// </summary>
        public void Bind(List<DesignerLocalizedString> bindItems, string bindDefaultLanguage, IVariableSpace bindVariableSpace, Language[] bindLanguages)
        {
            this.variableSpace = bindVariableSpace;
            this.defaultLanguage = bindDefaultLanguage;
            this.firstMultiLanguageStringEditor.SetVariableSpace(bindVariableSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
            this.items = bindItems;
            this.languages = bindLanguages;

            this.removeButton.Enabled = this.items.Count > 1;

            this.LayoutAndBindControls();
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // The new item is appended last, so it always gets a newly created editor.
            this.items.Add(new DesignerLocalizedString(this.languages));
            this.removeButton.Enabled = true;
            this.LayoutAndBindControls();
            this.SetVariableSpace(this.variableSpace);
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
            // At least one item is always kept, because LayoutAndBindControls reads items[0].
            if (this.items.Count >= 2)
            {
                this.items.RemoveAt(this.items.Count - 1);

                if (this.items.Count == 1)
                {
                    this.removeButton.Enabled = false;
                }

                // The removed item is no longer in the list, so its editor is dropped by the
                // removal loop.
                this.LayoutAndBindControls();
            }
        }

        public void SetVariableSpace(IVariableSpace workflowVariableCollection)
        {
            // The variable space is stored so that editors created later get it too.
            this.variableSpace = workflowVariableCollection;
            foreach (MultiLanguageStringEditorControl editorControl in this.Controls.OfType<MultiLanguageStringEditorControl>())
            {
                editorControl.SetVariableSpace(workflowVariableCollection, EmptyEnvironment<IModule<Symbol>>.Instance);
            }
        }
    }
}
