using ElbeRix.Framework.Localization;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Translations
{
    /// <summary>
    /// Picks the languages of a phrasebook from the known languages. The bound languages come first
    /// and checked, in their order; codes that are not known languages are kept in the list.
    /// </summary>
    public class LanguageListForm : Form
    {
        private readonly CheckedListBox languageList;
        private readonly Button okButton;
        private readonly Button cancelButton;

        public LanguageListForm()
        {
            Text = "Languages";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 380);

            languageList = new CheckedListBox
            {
                Location = new Point(12, 12),
                Size = new Size(276, 320),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                CheckOnClick = true,
                IntegralHeight = false
            };
            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 345), Size = new Size(75, 23) };
            cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 345), Size = new Size(75, 23) };
            Controls.Add(languageList);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public void Bind(IEnumerable<string> languages)
        {
            var selected = languages.ToList();
            languageList.Items.Clear();
            foreach (var code in selected)
            {
                languageList.Items.Add(new LanguageItem(code), true);
            }

            foreach (var language in Language.AllLanguages.Where(l => !selected.Contains(l.Code)))
            {
                languageList.Items.Add(new LanguageItem(language.Code), false);
            }
        }

        public IReadOnlyCollection<string> GetSelectedLanguages()
        {
            return languageList.CheckedItems.Cast<LanguageItem>().Select(i => i.Code).ToList();
        }

        private sealed class LanguageItem
        {
            public LanguageItem(string code)
            {
                Code = code;
            }

            public string Code { get; }

            public override string ToString()
            {
                var language = Language.GetLanguage(Code);
                return language == null ? Code : $"{language.Name} ({Code})";
            }
        }
    }
}
