// Replacement for ScintillaNET.AutoCompleteAcceptedEventArgs (ScintillaNET is not served for net48).
using System;

namespace ScintillaNET
{
    /// <summary>
    /// The auto-complete entry the user accepted.
    /// </summary>
    public class AutoCompleteAcceptedEventArgs : EventArgs
    {
        public AutoCompleteAcceptedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
