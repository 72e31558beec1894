/*
 * Wraps a RichTextBox as a script and template editor that recolours its whole text through a
 * tokenizer after every change. Box_TextChanged drives the work: it recolours, remembers the text,
 * raises TextChanged and restarts the half-second timer behind TypingStopped. It also compares the
 * old and new text and raises TextInserted when the change was a single insertion. Highlight sets
 * the highlighting flag while it colours, and Box_TextChanged ignores changes made while the flag
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.CodeEditor
{
    /// <summary>
    /// A text editor for scripts and templates that colours the text by its tokenizer.
    /// </summary>
    public class CodeEditorControl : UserControl
    {
        /// <summary>
        /// Token kinds missing from this map keep the control's ForeColor.
        /// </summary>
        private static readonly Dictionary<CodeTokenKind, Color> Colors = new Dictionary<CodeTokenKind, Color>
        {
            { CodeTokenKind.Keyword, Color.Blue },
            { CodeTokenKind.Variable, Color.DarkCyan },
            { CodeTokenKind.Module, Color.DarkMagenta },
            { CodeTokenKind.Number, Color.DarkOrange },
            { CodeTokenKind.String, Color.DarkRed },
            { CodeTokenKind.Comment, Color.Green }
        };

        private readonly RichTextBox box;
        private ITokenizer tokenizer;
        private bool highlighting;
        /// <summary>
        /// Text as of the last handled change, compared with the new text to find an insertion.
        /// </summary>
        private string lastText = string.Empty;
        /// <summary>
        /// Restarted on every change and stopped by its own Tick, so TypingStopped fires once per
        /// pause of at least 500 ms.
        /// </summary>
        private readonly Timer typingTimer = new Timer { Interval = 500 };

        public CodeEditorControl()
        {
            box = new RichTextBox
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None,
                DetectUrls = false,
                Multiline = false,
                WordWrap = false,
                AcceptsTab = true
            };
            box.TextChanged += Box_TextChanged;
            Controls.Add(box);
            typingTimer.Tick += (s, e) =>
            {
                typingTimer.Stop();
                TypingStopped?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Raised once the text has stopped changing for half a second.
        /// </summary>
        public event EventHandler TypingStopped;

        public int TextLength => box.TextLength;

        public new event EventHandler TextChanged;

        /// <summary>
        /// Raised after text was put in at one place (typed, pasted or inserted), with that text.
        /// </summary>
        public event EventHandler<TextInsertedEventArgs> TextInserted;

        public class TextInsertedEventArgs : EventArgs
        {
            public TextInsertedEventArgs(int position, string text)
            {
                Position = position;
                Text = text;
            }

            public int Position { get; }

            public string Text { get; }
        }

        /// <summary>
        /// Puts text in place of the selection and leaves the caret after it.
        /// </summary>
        public void Insert(string text)
        {
            box.SelectedText = text ?? string.Empty;
        }

        public override string Text
        {
            get { return box.Text; }
            set { box.Text = value ?? string.Empty; }
        }

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                // box is null until the constructor body creates it, so a Font set before then
                // only reaches the base control.
                if (box != null)
                    box.Font = value;
            }
        }

        public bool Multiline
        {
            get { return box.Multiline; }
            set
            {
                box.Multiline = value;
                box.ScrollBars = value ? RichTextBoxScrollBars.Both : RichTextBoxScrollBars.None;
            }
        }

        public bool WrapText
        {
            get { return box.WordWrap; }
            set { box.WordWrap = value; }
        }

        public bool IsEditable
        {
            get { return !box.ReadOnly; }
            set { box.ReadOnly = !value; }
        }

        /// <summary>
        /// Draws a thin frame around the editor.
        /// </summary>
        public bool HasBorder
        {
            get { return BorderStyle != BorderStyle.None; }
            set { BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None; }
        }

        /// <summary>
        /// Whether the editor may offer the script pop-up editor for its text.
        /// </summary>
        public bool SupportsFlowScriptPopUp { get; set; }

        /// <summary>
        /// The tokenizer that colours the text.
        /// </summary>
        public ITokenizer Tokenizer
        {
            get { return tokenizer; }
            set
            {
                tokenizer = value;
                Highlight();
            }
        }

        /// <summary>
        /// A lighter tokenizer for long texts; when set it is used instead of Tokenizer.
        /// </summary>
        public ITokenizer QuickTokenizer { get; set; }

        public int SelectionStart
        {
            get { return box.SelectionStart; }
            // Clamped to the range 0 to TextLength: with 10 characters, -3 becomes 0 and 15
            // becomes 10.
            set { box.SelectionStart = Math.Max(0, Math.Min(value, box.TextLength)); }
        }

        public int SelectionLength
        {
            get { return box.SelectionLength; }
            set { box.SelectionLength = Math.Max(0, value); }
        }

        public int SelectionEnd
        {
            get { return box.SelectionStart + box.SelectionLength; }
            // The end is turned into a length from the current start. An end before the start
            // gives length 0, for example start 5 and end 3.
            set { box.SelectionLength = Math.Max(0, value - box.SelectionStart); }
        }

        /// <summary>
        /// Selects the whole text.
        /// </summary>
        public void SelectAll()
        {
            box.SelectAll();
        }

        private void Box_TextChanged(object sender, EventArgs e)
        {
            // Changes made while Highlight colours the text are ignored, so they neither recurse
            // nor count as edits.
            if (highlighting)
                return;
            Highlight();
            string before = lastText, after = box.Text;
            lastText = after;
            TextChanged?.Invoke(this, e);
            typingTimer.Stop();
            typingTimer.Start();
            // Only a longer text can be an insertion, so deletions and same-length edits raise no
            // TextInserted.
            if (after.Length > before.Length)
            {
                int start = 0;
                while (start < before.Length && before[start] == after[start])
                    start++;
                // The suffix scan stops at before.Length - start so it cannot reuse characters
                // already matched by the prefix: "aa" to "aaa" gives start 2, tail 0 and the
                // insertion "a" at 2.
                int tail = 0;
                while (tail < before.Length - start && before[before.Length - 1 - tail] == after[after.Length - 1 - tail])
                    tail++;
                // An insertion means the prefix and suffix together cover the whole old text.
                // "abc" to "abXYc" gives start 2 and tail 1, and 2 + 1 = 3, so "XY" is reported at
                // 2. "abc" to "aXYZ" gives start 1 and tail 0, so no event is raised.
                if (start + tail == before.Length)
                    TextInserted?.Invoke(this, new TextInsertedEventArgs(start, after.Substring(start, after.Length - before.Length)));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                typingTimer.Dispose();
            base.Dispose(disposing);
        }

        private void Highlight()
        {
            // QuickTokenizer is used whenever it is set, whatever the text length.
            var active = QuickTokenizer ?? tokenizer;
            if (active == null || box.TextLength == 0)
                return;
            highlighting = true;
            // The caret and selection are saved because colouring works by selecting ranges.
            int start = box.SelectionStart, length = box.SelectionLength;
            try
            {
                // The whole text is reset to ForeColor first, so colours of tokens that changed
                // kind or vanished do not linger.
                box.SelectAll();
                box.SelectionColor = ForeColor;
                foreach (var token in active.Tokenize(box.Text))
                {
                    if (token.Length <= 0 || !Colors.TryGetValue(token.Kind, out var color))
                        continue;
                    box.Select(token.Start, token.Length);
                    box.SelectionColor = color;
                }
            }
            finally
            {
                // This runs even if the tokenizer throws, so the user's selection is put back and
                // the highlighting flag is cleared.
                box.Select(start, length);
                highlighting = false;
            }
        }
    }
}
