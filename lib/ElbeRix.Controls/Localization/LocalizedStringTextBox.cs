using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Controls.Localization
{
    /// <summary>
    /// Edits a text kept once per language. The box holds the default language's text; the
    /// button beside it opens the translations, one box per language. Edits are written straight
    /// into the bound <see cref="DesignerLocalizedString"/> (two-way binding) and raise TextChanged.
    /// </summary>
    public class LocalizedStringTextBox : UserControl
    {
        private readonly TextBox textBox;
        private readonly Button translationsButton;
        private string[] languageCodes = new string[0];
        private string defaultLanguage;
        private bool binding;

        public LocalizedStringTextBox()
        {
            translationsButton = new Button
            {
                Text = "...",
                Dock = DockStyle.Right,
                Width = 24,
                FlatStyle = FlatStyle.Flat,
                TabStop = false
            };
            translationsButton.FlatAppearance.BorderSize = 0;
            translationsButton.Click += (s, e) => ShowTranslations();
            textBox = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            textBox.TextChanged += (s, e) => OnBoxTextChanged();
            textBox.LostFocus += (s, e) => OnLostFocus(e);
            Controls.Add(textBox);
            Controls.Add(translationsButton);
            Size = new Size(150, 20);
        }

        /// <summary>
        /// Raised when the translations drop-down closes.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Raised with the language whose text changed and its new text.
        /// </summary>
        public new event EventHandler<LocalizedTextChangedEventArgs> TextChanged;

        public DesignerLocalizedString Value { get; private set; }

        public IVariableSpace VariableSpace { get; private set; }

        public IEnvironment<IModule<Symbol>> Modules { get; private set; }

        /// <summary>
        /// Whether the texts may hold template expressions over the variable space.
        /// </summary>
        public bool IsTemplate { get; private set; }

        public override string Text
        {
            get => textBox.Text;
            set => textBox.Text = value ?? string.Empty;
        }

        public override Font Font
        {
            get => base.Font;
            set
            {
                base.Font = value;
                if (textBox != null)
                    textBox.Font = value;
            }
        }

        /// <summary>
        /// Binds the string for the languages given (adding the missing ones empty); the box shows
        /// the default language.
        /// </summary>
        public void BindTwoWay(IEnumerable<string> languageCodes, DesignerLocalizedString value, IVariableSpace variableSpace,
            IEnvironment<IModule<Symbol>> modules, string defaultLanguage, bool isTemplate)
        {
            this.languageCodes = (languageCodes ?? Enumerable.Empty<string>()).ToArray();
            this.defaultLanguage = defaultLanguage ?? this.languageCodes.FirstOrDefault();
            Value = value ?? new DesignerLocalizedString(this.languageCodes);
            foreach (var code in this.languageCodes.Where(c => Value.GetLanguageStringOrNull(c) == null))
                Value[code] = string.Empty;
            VariableSpace = variableSpace;
            Modules = modules;
            IsTemplate = isTemplate;
            binding = true;
            try
            {
                textBox.Text = Value[this.defaultLanguage] ?? string.Empty;
            }
            finally
            {
                binding = false;
            }
        }

        /// <summary>
        /// Puts the text into the default language's box (and so into the bound string).
        /// </summary>
        public void BindTranslationBoxText(string text)
        {
            textBox.Text = text ?? string.Empty;
        }

        public bool IsTranslationBoxTextEmpty()
        {
            return string.IsNullOrWhiteSpace(textBox.Text);
        }

        private void OnBoxTextChanged()
        {
            if (binding)
                return;
            if (Value != null && defaultLanguage != null)
                Value[defaultLanguage] = textBox.Text;
            OnTextChanged(EventArgs.Empty);
            TextChanged?.Invoke(this, new LocalizedTextChangedEventArgs(defaultLanguage, textBox.Text));
        }

        private void ShowTranslations()
        {
            if (Value == null)
                return;
            var panel = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(4) };
            foreach (var code in languageCodes)
            {
                var languageCode = code;
                var box = new TextBox { Width = 220, Text = Value[languageCode] ?? string.Empty };
                box.TextChanged += (s, e) =>
                {
                    if (languageCode == defaultLanguage)
                    {
                        textBox.Text = box.Text;
                        return;
                    }
                    Value[languageCode] = box.Text;
                    OnTextChanged(EventArgs.Empty);
                    TextChanged?.Invoke(this, new LocalizedTextChangedEventArgs(languageCode, box.Text));
                };
                panel.Controls.Add(new Label { Text = languageCode, AutoSize = true, Anchor = AnchorStyles.Left });
                panel.Controls.Add(box);
            }
            var host = new ToolStripControlHost(panel) { AutoSize = true };
            var dropDown = new ToolStripDropDown();
            dropDown.Items.Add(host);
            dropDown.Closed += (s, e) => Closed?.Invoke(this, EventArgs.Empty);
            dropDown.Show(this, new Point(0, Height));
        }
    }
}
