// Replacement for ScintillaNET.ScintillaMouseEventArgs (ScintillaNET is not served for net48).
using System;

namespace ScintillaNET
{
    /// <summary>
    /// Where the mouse rests (dwell start and end): client coordinates and the text position
    /// there (-1 when not over text).
    /// </summary>
    public class ScintillaMouseEventArgs : EventArgs
    {
        public ScintillaMouseEventArgs(int x, int y, int position)
        {
            X = x;
            Y = y;
            Position = position;
        }

        public int X { get; }

        public int Y { get; }

        public int Position { get; }
    }
}
