// Replacement for ScintillaNET.Line and ScintillaNET.LineCollection.
namespace ScintillaNET
{
    public class Line
    {
        private readonly Scintilla owner;

        internal Line(Scintilla owner, int number)
        {
            this.owner = owner;
            Number = number;
        }

        /// <summary>0-based line number.</summary>
        public int Number { get; }

        public int StartPosition => owner.GetFirstCharIndexFromLine(Number);

        public int EndPosition
        {
            get
            {
                int next = owner.GetFirstCharIndexFromLine(Number + 1);
                return next < 0 ? owner.TextLength : next;
            }
        }

        /// <summary>Shows the marker beside this line.</summary>
        public void AddMarker(int marker) => owner.Markers.Add(Number, marker);

        public string Text
        {
            get
            {
                // These lines from the text box carry no line-end characters, while Scintilla's
                // line text keeps them.
                var lines = ((System.Windows.Forms.TextBoxBase)owner).Lines;
                return Number < lines.Length ? lines[Number] : string.Empty;
            }
        }
    }

    public class LineCollection : System.Collections.Generic.IEnumerable<Line>
    {
        private readonly Scintilla owner;

        internal LineCollection(Scintilla owner)
        {
            this.owner = owner;
        }

        public int Count => System.Math.Max(1, ((System.Windows.Forms.TextBoxBase)owner).Lines.Length);

        public Line this[int number] => new Line(owner, number);

        public Line FromPosition(int position) => new Line(owner, owner.GetLineFromCharIndex(position));

        public System.Collections.Generic.IEnumerator<Line> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
