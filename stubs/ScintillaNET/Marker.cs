// Replacement for ScintillaNET.Marker and its collection: symbols shown beside lines.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ScintillaNET
{
    public class Marker
    {
        internal Marker(int number)
        {
            Number = number;
        }

        public int Number { get; }

        public MarkerSymbol Symbol { get; set; } = MarkerSymbol.Circle;

        public Bitmap Image { get; private set; }

        public void SetImage(Bitmap image)
        {
            Image = image;
        }
    }

    public class MarkerCollection
    {
        private readonly Dictionary<int, Marker> markers = new Dictionary<int, Marker>();
        /// <summary>
        /// A marker stays on its fixed line number through later edits, whereas Scintilla moves
        /// markers along with their line.
        /// </summary>
        private readonly List<(int Line, int Marker)> placed = new List<(int, int)>();

        public Marker this[int number]
        {
            get
            {
                if (!markers.TryGetValue(number, out var marker))
                    markers[number] = marker = new Marker(number);
                return marker;
            }
        }

        /// <summary>The markers set on a line.</summary>
        public IEnumerable<Marker> GetMarkers(int line) => placed.Where(p => p.Line == line).Select(p => this[p.Marker]).ToList();

        internal void Add(int line, int marker)
        {
            if (!placed.Contains((line, marker)))
                placed.Add((line, marker));
        }

        /// <summary>Takes the marker off every line.</summary>
        public void DeleteAll(int marker)
        {
            placed.RemoveAll(p => p.Marker == marker);
        }
    }
}
