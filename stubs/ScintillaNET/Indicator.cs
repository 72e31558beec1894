// Replacement for ScintillaNET.Indicator and its collection: how marked ranges are shown.
using System.Collections.Generic;
using System.Drawing;

namespace ScintillaNET
{
    public class Indicator
    {
        /// <summary>
        /// Every index starts as a green Squiggle, while Scintilla starts indicators 1 and 2 as a
        /// blue TT and a red Plain.
        /// </summary>
        public IndicatorStyle Style { get; set; } = IndicatorStyle.Squiggle;
        public Color Color { get; set; } = Color.Green;
    }

    public class IndicatorCollection
    {
        private readonly Dictionary<int, Indicator> indicators = new Dictionary<int, Indicator>();

        public Indicator this[int index]
        {
            get
            {
                if (!indicators.TryGetValue(index, out var indicator))
                    indicators[index] = indicator = new Indicator();
                return indicator;
            }
        }

        public void Reset() => indicators.Clear();
    }
}
