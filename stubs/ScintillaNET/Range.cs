// Replacement for ScintillaNET.Range: a span of the editor text that can carry an indicator.
namespace ScintillaNET
{
    public class Range : System.IDisposable
    {
        private readonly Scintilla owner;

        public Range(int start, int end, Scintilla scintilla)
        {
            Start = start;
            End = end;
            owner = scintilla;
        }

        public int Start { get; }
        public int End { get; }
        public int Length => End - Start;

        public string Text => owner.Text.Substring(Start, Length);

        public Line StartingLine => owner.Lines.FromPosition(Start);

        /// <summary>Marks the range with an indicator: value 1 shows it in the indicator's colour, 0 clears it.</summary>
        public void SetIndicator(int indicator, int value)
        {
            var color = owner.Indicators[indicator].Color;
            int start = System.Math.Max(0, System.Math.Min(Start, owner.TextLength));
            int length = System.Math.Max(0, System.Math.Min(End, owner.TextLength) - start);
            owner.WithoutSelectionEvents(() =>
            {
                owner.Select(start, length);
                owner.SelectionBackColor = value != 0 ? System.Drawing.Color.FromArgb(80, color) : owner.BackColor;
                if (value != 0 && owner.Indicators[indicator].Style != IndicatorStyle.Hidden) owner.SelectionColor = color;
                else owner.SelectionColor = owner.ForeColor;
            });
        }
    
        /// <summary>Takes the indicator off the range.</summary>
        public void ClearIndicator(int indicator) => SetIndicator(indicator, 0);

        public void Dispose()
        {
        }
    }
}
