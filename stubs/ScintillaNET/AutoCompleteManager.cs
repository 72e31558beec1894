// Replacement for ScintillaNET.AutoComplete: a list shown under the caret; Return or Tab puts the
// chosen entry in place of the word typed so far, Escape or a stop character closes it.
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ScintillaNET
{
    public class AutoCompleteManager
    {
        private readonly Scintilla owner;
        private ListBox listBox;
        private List<string> items = new List<string>();
        private int wordStart;

        internal AutoCompleteManager(Scintilla owner)
        {
            this.owner = owner;
        }

        public bool IsCaseSensitive { get; set; } = true;
        public int MaxHeight { get; set; } = 5;
        public string StopCharacters { get; set; } = string.Empty;
        public bool AutoHide { get; set; } = true;

        public bool IsActive => listBox != null && listBox.Visible;

        /// <summary>The entries currently offered, after filtering by the word typed.</summary>
        public IReadOnlyList<string> ShownItems => listBox == null ? new List<string>() : listBox.Items.Cast<string>().ToList();

        /// <summary>Shows the list; lengthEntered characters before the caret already belong to the word.</summary>
        public void Show(int lengthEntered, IEnumerable<string> list)
        {
            items = list.ToList();
            wordStart = Math.Max(0, owner.SelectionStart - lengthEntered + (owner.InKeyPress ? 1 : 0));
            if (listBox == null)
            {
                listBox = new ListBox { IntegralHeight = true, TabStop = false };
                listBox.DoubleClick += (s, e) => Accept();
                owner.Controls.Add(listBox);
            }
            Filter();
        }

        /// <summary>The images the list can show beside its entries.</summary>
        public IList<Bitmap> Images { get; private set; } = new List<Bitmap>();

        public void RegisterImages(IList<Bitmap> images)
        {
            // The images are only stored, and the list box draws entry text alone. Scintilla can
            // show a registered image beside an entry.
            Images = images ?? new List<Bitmap>();
        }

        public void Cancel()
        {
            if (listBox != null) listBox.Visible = false;
        }

        private string TypedWord
        {
            get
            {
                int end = owner.SelectionStart;
                return end >= wordStart && end <= owner.TextLength ? owner.Text.Substring(wordStart, end - wordStart) : string.Empty;
            }
        }

        private void Filter()
        {
            var typed = TypedWord;
            var comparison = IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            // Entries that do not start with the typed word are dropped from the list. Scintilla
            // keeps every entry and only moves the selection to the first match.
            var matching = items.Where(i => i.StartsWith(typed, comparison)).ToArray();
            if (matching.Length == 0 && AutoHide)
            {
                Cancel();
                return;
            }
            listBox.BeginUpdate();
            listBox.Items.Clear();
            listBox.Items.AddRange(matching.Cast<object>().ToArray());
            listBox.EndUpdate();
            if (listBox.Items.Count > 0) listBox.SelectedIndex = 0;
            var caret = owner.GetPositionFromCharIndex(Math.Min(wordStart, Math.Max(0, owner.TextLength - 1)));
            listBox.Height = Math.Max(1, Math.Min(MaxHeight, Math.Max(1, listBox.Items.Count))) * listBox.ItemHeight + 4;
            listBox.Left = Math.Max(0, caret.X);
            listBox.Top = caret.Y + owner.Font.Height + 2;
            listBox.Visible = true;
            listBox.BringToFront();
        }

        private void Accept()
        {
            if (!IsActive || listBox.SelectedItem == null) return;
            var chosen = (string)listBox.SelectedItem;
            Cancel();
            owner.Select(wordStart, owner.SelectionStart - wordStart);
            owner.SelectedText = chosen;
            owner.OnAutoCompleteAccepted(chosen);
        }

        internal bool HandleKey(Keys key)
        {
            if (!IsActive) return false;
            switch (key)
            {
                case Keys.Return:
                case Keys.Tab:
                    Accept();
                    return true;
                case Keys.Escape:
                    Cancel();
                    return true;
                case Keys.Down:
                    if (listBox.SelectedIndex < listBox.Items.Count - 1) listBox.SelectedIndex++;
                    return true;
                case Keys.Up:
                    if (listBox.SelectedIndex > 0) listBox.SelectedIndex--;
                    return true;
                default:
                    return false;
            }
        }

        internal void HandleChar(char c)
        {
            if (IsActive && StopCharacters.IndexOf(c) >= 0) Cancel();
        }

        internal void TextChanged()
        {
            if (!IsActive) return;
            if (owner.SelectionStart < wordStart) Cancel();
            else Filter();
        }
    }
}
