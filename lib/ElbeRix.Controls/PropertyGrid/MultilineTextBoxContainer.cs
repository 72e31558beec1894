using System;
using System.Windows.Forms;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// A <see cref="TextBoxContainer"/> with a multiline box that grows with the lines of its text
    /// (up to <see cref="MaxLines"/>); <see cref="Shift"/> is how much taller than one line it got.
    /// </summary>
    public class MultilineTextBoxContainer : TextBoxContainer
    {
        public const int MaxLines = 10;
        private readonly int singleLineHeight;

        public MultilineTextBoxContainer()
        {
            singleLineHeight = Height;
            TextBox.Multiline = true;
            TextBox.WordWrap = true;
            Height = singleLineHeight;
        }

        /// <summary>The height added to the one-line height for the text's lines.</summary>
        public int Shift { get; private set; }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                var lines = Math.Min(MaxLines, Math.Max(1, (value ?? string.Empty).Split('\n').Length));
                Shift = (lines - 1) * TextBox.Font.Height;
                Height = singleLineHeight + Shift;
            }
        }
    }
}
