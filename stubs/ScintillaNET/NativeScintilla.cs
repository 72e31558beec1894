// Replacement for ScintillaNET.INativeScintilla: the few direct settings the callers make.
namespace ScintillaNET
{
    public class NativeScintilla
    {
        internal NativeScintilla()
        {
        }

        /// <summary>How long (ms) the mouse must rest before DwellStart.</summary>
        public int MouseDwellTime { get; private set; } = 500;

        public void SetMouseDwellTime(int milliseconds)
        {
            MouseDwellTime = milliseconds;
        }
    }
}
