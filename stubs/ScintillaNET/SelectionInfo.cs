// Replacement for ScintillaNET.Selection: the selected span.
namespace ScintillaNET
{
    public class SelectionInfo
    {
        private readonly Scintilla owner;

        internal SelectionInfo(Scintilla owner)
        {
            this.owner = owner;
        }

        public int Start
        {
            get => owner.SelectionStart;
            set => owner.SelectionStart = value;
        }

        public int Length
        {
            get => owner.SelectionLength;
            set => owner.SelectionLength = value;
        }

        public string Text => owner.SelectedText;
    }
}
