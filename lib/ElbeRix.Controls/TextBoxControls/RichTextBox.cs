using System.Drawing;

namespace ElbeRix.Controls.TextBoxControls
{
    /// <summary>
    /// A text box for profile fields: it shows a placeholder in its own colour while empty, and
    /// its text colour can be set apart from the control's fore colour.
    /// </summary>
    public class RichTextBox : CueTextBox
    {
        /// <summary>
        /// The entered text (never the placeholder).
        /// </summary>
        public string RichText
        {
            get => Text;
            set => Text = value ?? string.Empty;
        }

        public string Placeholder
        {
            get => Cue;
            set => Cue = value;
        }

        public Color PlaceholderColor
        {
            get => CueColor;
            set
            {
                CueColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The colour of the entered text; Empty keeps the fore colour.
        /// </summary>
        public Color TextColor
        {
            get => ForeColor;
            set
            {
                if (!value.IsEmpty)
                    ForeColor = value;
            }
        }
    }
}
