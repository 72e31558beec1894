// Replacement for ScintillaNET.Scintilla: a code editor control built on RichTextBox, with the
// ScintillaNET 2.x helpers (caret, go-to, find, ranges, indicators, margins, auto-complete, lexing).
// Partial, so other callers' members can be added in files of their own.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNET
{
    public partial class Scintilla : RichTextBox, ISupportInitialize
    {
        private int suppressSelectionEvents;

        internal bool InKeyPress { get; private set; }

        public Scintilla()
        {
            AcceptsTab = true;
            WordWrap = false;
            DetectUrls = false;
            Font = new Font(FontFamily.GenericMonospace, 9f);
            ConfigurationManager = new ConfigurationManager(this);
            Indentation = new Indentation();
            Indicators = new IndicatorCollection();
            Margins = new MarginCollection();
            AutoComplete = new AutoCompleteManager(this);
            Lexing = new Lexing(this);
            FindReplace = new FindReplace(this);
            GoTo = new GoTo(this);
            Caret = new CaretInfo(this);
        }

        public ConfigurationManager ConfigurationManager { get; }
        public Indentation Indentation { get; }
        public IndicatorCollection Indicators { get; }
        public MarginCollection Margins { get; }
        public AutoCompleteManager AutoComplete { get; }
        public Lexing Lexing { get; }
        public FindReplace FindReplace { get; }
        public GoTo GoTo { get; }
        public CaretInfo Caret { get; }

        public new LineCollection Lines => new LineCollection(this);

        public bool IsReadOnly
        {
            get => ReadOnly;
            set => ReadOnly = value;
        }

        /// <summary>The caret position.</summary>
        public int CurrentPos
        {
            get => SelectionStart;
            set => Select(value, 0);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>The 0-based column of a position on its line.</summary>
        public int GetColumn(int position)
        {
            int line = GetLineFromCharIndex(position);
            return position - GetFirstCharIndexFromLine(line);
        }

        public Range GetRange(int start, int end) => new Range(start, end, this);

        /// <summary>Runs an action that moves the selection without raising SelectionChanged, then restores the caret.</summary>
        internal void WithoutSelectionEvents(Action action)
        {
            int start = SelectionStart, length = SelectionLength;
            suppressSelectionEvents++;
            try
            {
                action();
                Select(start, length);
            }
            finally
            {
                suppressSelectionEvents--;
            }
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (suppressSelectionEvents == 0) base.OnSelectionChanged(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // As on the control, KeyDown handlers see every key first; a key they handle is not edited with.
            base.OnKeyDown(e);
            if (e.Handled)
            {
                e.SuppressKeyPress = true;
                return;
            }
            if (AutoComplete.HandleKey(e.KeyCode))
            {
                e.Handled = e.SuppressKeyPress = true;
                return;
            }
            if (!ReadOnly && e.KeyCode == Keys.Tab && !e.Shift && !Indentation.UseTabs && Indentation.TabIndents)
            {
                SelectedText = new string(' ', Math.Max(1, Indentation.IndentWidth));
                e.Handled = e.SuppressKeyPress = true;
                return;
            }
            if (!ReadOnly && e.KeyCode == Keys.Return && Indentation.SmartIndentType != SmartIndent.None)
            {
                // Simple smart indent: the new line starts with the indentation of the current one.
                var lineText = Lines[GetLineFromCharIndex(SelectionStart)].Text;
                int indent = 0;
                while (indent < lineText.Length && (lineText[indent] == ' ' || lineText[indent] == '\t')) indent++;
                SelectedText = "\n" + lineText.Substring(0, indent);
                e.Handled = e.SuppressKeyPress = true;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // A list shown from a KeyPress handler counts the character being typed as entered.
            InKeyPress = true;
            try
            {
                base.OnKeyPress(e);
            }
            finally
            {
                InKeyPress = false;
            }
            if (!e.Handled) AutoComplete.HandleChar(e.KeyChar);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            AutoComplete.TextChanged();
        }
    }
}
