// Replacement for ScintillaNET.CallTip: a tip shown at a text position.
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNET
{
    public class CallTip
    {
        private readonly Scintilla owner;
        private ToolTip toolTip;

        internal CallTip(Scintilla owner)
        {
            this.owner = owner;
        }

        public string Message { get; set; } = string.Empty;

        public Color BackColor { get; set; } = SystemColors.Info;

        public bool IsActive { get; private set; }

        public void Show(int position)
        {
            if (toolTip == null)
                toolTip = new ToolTip { OwnerDraw = false };
            toolTip.BackColor = BackColor;
            var at = owner.GetPositionFromCharIndex(System.Math.Max(0, System.Math.Min(position, owner.TextLength)));
            toolTip.Show(Message ?? string.Empty, owner, at.X, at.Y + owner.Font.Height + 2);
            IsActive = true;
        }

        public void Cancel()
        {
            toolTip?.Hide(owner);
            IsActive = false;
        }
    }
}
