// Replacement for ScintillaNET.CharAddedEventArgs (ScintillaNET is not served for net48).
using System;

namespace ScintillaNET
{
    /// <summary>
    /// The character the user just typed into the editor.
    /// </summary>
    public class CharAddedEventArgs : EventArgs
    {
        public CharAddedEventArgs(char ch)
        {
            Ch = ch;
        }

        public char Ch { get; }
    }
}
