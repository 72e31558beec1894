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

        /// <summary>
        /// Which scroll bars the editor shows (the first four RichTextBoxScrollBars values match).
        /// </summary>
        public System.Windows.Forms.ScrollBars ScrollBars
        {
            get => (System.Windows.Forms.ScrollBars)((int)owner.ScrollBars & 3);
            set => owner.ScrollBars = (System.Windows.Forms.RichTextBoxScrollBars)(int)value;
        }
    }
}
