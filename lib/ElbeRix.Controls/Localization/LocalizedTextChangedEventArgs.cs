using System;

namespace ElbeRix.Controls.Localization
{
    /// <summary>
    /// The language whose text changed in a LocalizedStringTextBox, and its new text.
    /// </summary>
    public class LocalizedTextChangedEventArgs : EventArgs
    {
        public LocalizedTextChangedEventArgs(string languageCode, string text)
        {
            LanguageCode = languageCode;
            Text = text;
        }

        public string LanguageCode { get; }

        public string Text { get; }
    }
}
