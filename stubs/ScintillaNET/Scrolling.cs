// Replacement for ScintillaNET.Scrolling.
namespace ScintillaNET
{
    public class Scrolling
    {
        private readonly Scintilla owner;

        internal Scrolling(Scintilla owner)
        {
            this.owner = owner;
        }

        public void ScrollToCaret() => owner.ScrollToCaret();
    }
}
