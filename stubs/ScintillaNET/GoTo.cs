// Replacement for ScintillaNET.GoTo and ScintillaNET.CaretInfo: moving and reading the caret.
namespace ScintillaNET
{
    public class GoTo
    {
        private readonly Scintilla owner;

        internal GoTo(Scintilla owner)
        {
            this.owner = owner;
        }

        /// <summary>Moves the caret to the start of a 0-based line.</summary>
        public void Line(int number)
        {
            int start = owner.GetFirstCharIndexFromLine(System.Math.Max(0, number));
            Position(start < 0 ? owner.TextLength : start);
        }

        public void Position(int position)
        {
            owner.Select(System.Math.Max(0, System.Math.Min(position, owner.TextLength)), 0);
            owner.ScrollToCaret();
        }
    }

    public class CaretInfo
    {
        private readonly Scintilla owner;

        internal CaretInfo(Scintilla owner)
        {
            this.owner = owner;
        }

        public int Position
        {
            get => owner.SelectionStart;
            set => owner.GoTo.Position(value);
        }

        /// <summary>0-based line of the caret.</summary>
        public int LineNumber => owner.GetLineFromCharIndex(owner.SelectionStart);
    }
}
