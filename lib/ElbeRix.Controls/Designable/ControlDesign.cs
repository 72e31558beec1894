using System.Drawing;

namespace ElbeRix.Controls.Designable
{
    /// <summary>
    /// Colours, font and border of a designable control. Empty colours and a null font leave the
    /// control's own value in place.
    /// </summary>
    public class ControlDesign
    {
        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }

        public Color HoverBackColor { get; set; }

        public Color DownBackColor { get; set; }

        public Color BorderColor { get; set; }

        public int BorderSize { get; set; } = 1;

        /// <summary>
        /// The colour an owner-drawn control clears its background with.
        /// </summary>
        public Color TransparentColor { get; set; } = Color.Transparent;
    }
}
