// Replacement for ScintillaNET.Margin and its collection.
using System.Collections.Generic;

namespace ScintillaNET
{
    public class Margin
    {
        public MarginType Type { get; set; } = MarginType.Symbol;
        public int Width { get; set; }
        /// <summary>Which markers the margin shows, one bit per marker number.</summary>
        public int Mask { get; set; }
        public bool IsMarkerMargin { get; set; }
    }

    public class MarginCollection
    {
        private readonly Dictionary<int, Margin> margins = new Dictionary<int, Margin>();

        public Margin this[int index]
        {
            get
            {
                if (!margins.TryGetValue(index, out var margin))
                    margins[index] = margin = new Margin();
                return margin;
            }
        }
    }
}
