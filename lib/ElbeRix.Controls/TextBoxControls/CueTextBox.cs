using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls.TextBoxControls
{
    /// <summary>
    /// A text box that shows a grey hint (the cue) while it is empty and not focused.
    /// </summary>
    public class CueTextBox : TextBox
    {
        private const int WM_PAINT = 0x000F;
        private string cue;

        public string Cue
        {
            get => cue;
            set { cue = value; Invalidate(); }
        }

        public Color CueColor { get; set; } = SystemColors.GrayText;

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && !string.IsNullOrEmpty(cue) && TextLength == 0 && !Focused)
            {
                using (var g = CreateGraphics())
                {
                    TextRenderer.DrawText(g, cue, Font, new Rectangle(1, 1, ClientSize.Width - 2, ClientSize.Height - 2),
                        CueColor, BackColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
        }
    }
}
