/*
 * Binds a single-line text editor to one language entry of a DesignerLocalizedString. Setting
 * MultilanguageString refills the language combo with that string's entries and reselects a
 * language. Choosing a language copies its text into the editor, and each edit is written back
 * through the string's indexer under the selected code. The requested code is kept in
 * languageCode, so it carries over when another string is bound, and the user's primary language
 * is used when none was requested. SetVariableSpace replaces the plain word tokenizer with a
 * template tokenizer over the given variables and modules.
 */
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    /// <summary>
    /// Edits one localized string, one language at a time: the combo picks the language and the
    /// editor writes the text back to the string.
    /// </summary>
    public class MultiLanguageStringEditorControl : UserControl
    {
        private readonly ComboBox languageSelectorCombo;
        private readonly CodeEditorControl stringEditor;
        private DesignerLocalizedString multilanguageString;
        private string languageCode;

        public MultiLanguageStringEditorControl()
        {
            languageSelectorCombo = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 8.25F),
                Dock = DockStyle.Left,
                Width = 44
            };
            // This handler reads stringEditor, which is only assigned below. That works because
            // the combo has no items, and so no selection change, until a string is bound. A
            // selected item that is not a LanguageString, or a null Text, leaves the editor empty.
            languageSelectorCombo.SelectedIndexChanged += (s, e) =>
                stringEditor.Text = (languageSelectorCombo.SelectedItem as DesignerLocalizedString.LanguageString)?.Text ?? string.Empty;
            stringEditor = new CodeEditorControl
            {
                Dock = DockStyle.Fill,
                Font = new Font("Courier New", 9F),
                Multiline = false,
                WrapText = false,
                Tokenizer = new WordTokenizer()
            };
            stringEditor.TextChanged += (s, e) =>
            {
                // Edits are stored only when there is a string and a selected language.
                if (multilanguageString != null && SelectedLanguageCode != null)
                    multilanguageString[SelectedLanguageCode] = stringEditor.Text;
            };
            // Docking is applied to the last-added control first, so the combo takes the left edge
            // and the editor fills the remaining width.
            Controls.Add(stringEditor);
            Controls.Add(languageSelectorCombo);
            Size = new Size(172, 23);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DesignerLocalizedString MultilanguageString
        {
            get { return multilanguageString; }
            set
            {
                multilanguageString = value;
                // Clearing the items also clears the selection, so SelectedLanguageCode is null
                // and edits are not stored until a language is chosen again.
                languageSelectorCombo.Items.Clear();
                if (multilanguageString == null)
                {
                    stringEditor.Text = string.Empty;
                    return;
                }
                foreach (var languageString in multilanguageString.Strings)
                    languageSelectorCombo.Items.Add(languageString);
                // With no requested code, the primary code is passed to the setter, which also
                // stores it in languageCode. For example, after the user picks de on one string,
                // binding another string keeps de if that string has a de entry, and clears the
                // selection if it has none.
                SelectedLanguageCode = languageCode ?? UserSettings.Instance.PrimaryLanguageCode;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string SelectedLanguageCode
        {
            get { return (languageSelectorCombo.SelectedItem as DesignerLocalizedString.LanguageString)?.LanguageCode; }
            set
            {
                // The code is kept for a string bound later; an unknown code clears the selection.
                languageCode = value;
                // The match uses exact string equality on LanguageCode; when nothing matches,
                // SelectedItem becomes null and no language is selected.
                languageSelectorCombo.SelectedItem = languageSelectorCombo.Items.Cast<DesignerLocalizedString.LanguageString>().FirstOrDefault(l => l.LanguageCode == value);
            }
        }

        public void SetVariableSpace(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            // This replaces the WordTokenizer set in the constructor; call it again whenever the
            // variables or modules available to the text change.
            stringEditor.Tokenizer = new TemplateStringTokenizer(variableSpace, null, modules);
        }
    }
}
